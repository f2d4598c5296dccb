/*
 * Wires the medical-record web module into ABP and defines its pages and menu. At startup the
 * module registers localization for data annotations, the assembly as an MVC application part,
 * embedded files, AutoMapper, a menu contributor and a script bundle entry. Pages derive from a
 * shared base that sets their localizer and mapper context. The lab-answer dialog reads ids from
 * the query string, then calls the questionnaire service and the answers service in turn. It
 * exposes each result as a JSON string, and each string keeps its default when the id for that
 * step is empty or the call fails.
 */
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.AspNetCore.Mvc.UI.Bundling;
using Volo.Abp.Authorization.Permissions;
using Volo.Abp.Features;
using Volo.Abp.UI.Navigation;
using Volo.Abp.VirtualFileSystem;

namespace Melteria.MiniEmr.Web
{
    /// <summary>
    /// The listed modules are loaded and configured before this one, so their services and options
    /// exist when the methods below run.
    /// </summary>
    [global::Volo.Abp.Modularity.DependsOnAttribute(typeof(global::Melteria.Shared.Web.sharedWebModule), typeof(global::Melteria.MiniEmr.MiniEmrApplicationContractsModule), typeof(global::Volo.Abp.AspNetCore.Mvc.UI.Theme.Shared.AbpAspNetCoreMvcUiThemeSharedModule), typeof(global::Volo.Abp.AutoMapper.AbpAutoMapperModule))]
    public class MiniEmrWebModule : global::Volo.Abp.Modularity.AbpModule
    {
        public override void PreConfigureServices(global::Volo.Abp.Modularity.ServiceConfigurationContext context) {
            // Data-annotation attributes on types in this assembly are localized through the
            // MiniEmr resource.
            context.Services.PreConfigure<global::Volo.Abp.AspNetCore.Mvc.Localization.AbpMvcDataAnnotationsLocalizationOptions>(options =>
            {
                options.AddAssemblyResource(
                    typeof(global::Melteria.MiniEmr.Localization.MiniEmrResource),
                    typeof(global::Melteria.MiniEmr.Web.MiniEmrWebModule).Assembly
                );
            });
            PreConfigure<global::Microsoft.Extensions.DependencyInjection.IMvcBuilder>(mvcBuilder =>
            {
                // Registers the assembly with MVC so its Razor Pages are discovered; the
                // IfNotExists form avoids a second registration.
                mvcBuilder.AddApplicationPartIfNotExists(
                    typeof(global::Melteria.MiniEmr.Web.MiniEmrWebModule).Assembly
                );
            });
        }

        public override void ConfigureServices(global::Volo.Abp.Modularity.ServiceConfigurationContext context) {
            Configure<global::Volo.Abp.UI.Navigation.AbpNavigationOptions>(options =>
            {
                options.MenuContributors.Add(new global::Melteria.MiniEmr.Web.Menus.MiniEmrMenuContributor());
            });
            Configure<global::Volo.Abp.VirtualFileSystem.AbpVirtualFileSystemOptions>(options =>
            {
                // Embedded files, such as the page scripts, are served from the virtual file
                // system under their project paths.
                options.FileSets.AddEmbedded<global::Melteria.MiniEmr.Web.MiniEmrWebModule>();
            });
            // Registers a mapper keyed to this module, which the base page model selects through
            // ObjectMapperContext.
            context.Services.AddAutoMapperObjectMapper<global::Melteria.MiniEmr.Web.MiniEmrWebModule>();
            Configure<global::Volo.Abp.AutoMapper.AbpAutoMapperOptions>(options =>
            {
                // With validate set to true, mapping profiles in this assembly are checked when
                // the mapper is built, not on first use.
                options.AddMaps<global::Melteria.MiniEmr.Web.MiniEmrWebModule>(validate: true);
            });
            Configure<global::Volo.Abp.AspNetCore.Mvc.UI.Bundling.AbpBundlingOptions>(options =>
            {
                // Appends the patient script to the bundle with this exact name, so it loads only
                // on pages that request that bundle name.
                options.ScriptBundles.Configure(
                    "Melteria.UserManagement.Web.Pages.Patient.IndexModel",
                    bundleConfiguration => {
                        bundleConfiguration.AddFiles(
                            "/Pages/MiniEmr/Patients/PatientEntityActions.js"
                        );
                    }
                );
            });
        }
    }
}

namespace Melteria.MiniEmr.Web.Pages
{
    /// <summary>
    /// Gives every page here the same localizer and mapper without each page setting them.
    /// </summary>
    public abstract class MiniEmrPageModel : global::Volo.Abp.AspNetCore.Mvc.UI.RazorPages.AbpPageModel
    {
        protected MiniEmrPageModel() {
            LocalizationResourceType = typeof(global::Melteria.MiniEmr.Localization.MiniEmrResource);
            ObjectMapperContext = typeof(global::Melteria.MiniEmr.Web.MiniEmrWebModule);
        }

    }
}

namespace Melteria.MiniEmr.Web.Pages.MiniEmr.Patients
{
    /// <summary>
    /// The page is refused unless the feature is enabled and the user meets the MiniEmr.Vault
    /// policy, the same permission the menu entry requires.
    /// </summary>
    [global::Volo.Abp.Features.RequiresFeatureAttribute("MiniEmr.Enable")]
    [global::Microsoft.AspNetCore.Authorization.AuthorizeAttribute("MiniEmr.Vault")]
    public class IndexModel : global::Melteria.MiniEmr.Web.Pages.MiniEmrPageModel
    {
        /// <summary>
        /// Nothing is loaded on the server; the page content comes from its view and script.
        /// </summary>
        public void OnGet()
        {
        }

    }
}

namespace Melteria.MiniEmr.Web.Pages.MiniEmr.LabAnswers.EditModal
{
    [global::Volo.Abp.Features.RequiresFeatureAttribute("MiniEmr.Enable")]
    [global::Microsoft.AspNetCore.Authorization.AuthorizeAttribute("MiniEmr.LabAnswers.Edit")]
    public class IndexModel : global::Melteria.MiniEmr.Web.Pages.MiniEmrPageModel
    {
        /// <summary>
        /// SupportsGet lets these ids bind from a GET query string; a missing id stays Guid.Empty,
        /// which OnGetAsync treats as not supplied.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.BindProperty(SupportsGet = true)]
        public global::System.Guid OrderServiceId {get;set;}

        [global::Microsoft.AspNetCore.Mvc.BindProperty(SupportsGet = true)]
        public global::System.Guid ServiceId {get;set;}

        [global::Microsoft.AspNetCore.Mvc.BindProperty(SupportsGet = true)]
        public global::System.Guid PatientId {get;set;}

        /// <summary>
        /// The defaults keep the page given valid JSON: an empty array of questions and an empty
        /// answer object.
        /// </summary>
        public string QuestionsJson { get; set; } = "[]";

        public string AnswersJson { get; set; } = "{}";

        private readonly global::Melteria.MiniEmr.LabAnswers.ILabQuestionnaireAppService _labQuestionnaireAppService;

        public IndexModel(global::Melteria.MiniEmr.LabAnswers.ILabQuestionnaireAppService labQuestionnaireAppService) {
            _labQuestionnaireAppService = labQuestionnaireAppService;
        }

        public async global::System.Threading.Tasks.Task OnGetAsync() {
            // The questionnaire and answer steps run independently, so the dialog can be opened
            // with either id alone.
            if (ServiceId != global::System.Guid.Empty) {
                // An empty PatientId is passed as null, and only the one requested service is
                // asked for.
                var questionnaire = await _labQuestionnaireAppService.GetQuestionnaireAsync(
                    PatientId == global::System.Guid.Empty ? null : PatientId,
                    new global::System.Collections.Generic.List<global::System.Guid> { ServiceId }
                );

                // On failure QuestionsJson keeps its default of an empty array.
                if (questionnaire.IsSuccess) {
                    // A null result list or a missing service both lead to an empty question list
                    // below.
                    var service = questionnaire.Value?.FirstOrDefault(x => x.ServiceId == ServiceId);
                    // Questions and their choices are sorted by SortOrder and reduced to the
                    // fields the page uses, with Type sent as its integer value.
                    var payload = (service?.Questions ?? new global::System.Collections.Generic.List<global::Melteria.MiniEmr.LabAnswers.LabQuestionnaireQuestionDto>())
                        .OrderBy(x => x.SortOrder)
                        .Select(x => new {
                            Name = x.Name,
                            Title = x.Title,
                            Type = (int)x.Type,
                            IsRequired = x.IsRequired,
                            IsChronic = x.IsChronic,
                            Choices = x.Choices.OrderBy(c => c.SortOrder).Select(c => new { Value = c.Value, Label = c.Label }).ToList(),
                            PrefilledValue = x.PrefilledValue
                        })
                        .ToList();
                    // Web defaults give camelCase property names, so IsRequired is written as
                    // isRequired.
                    QuestionsJson = global::System.Text.Json.JsonSerializer.Serialize(payload, new global::System.Text.Json.JsonSerializerOptions(global::System.Text.Json.JsonSerializerDefaults.Web));
                }
            }

            if (OrderServiceId != global::System.Guid.Empty) {
                // A failed call or a null list is treated as no saved answers, giving an empty
                // object.
                var answerResult = await _labQuestionnaireAppService.GetAnswersAsync(OrderServiceId);
                var answerList = answerResult.IsSuccess ? answerResult.Value ?? new global::System.Collections.Generic.List<global::Melteria.MiniEmr.LabAnswers.LabAnswerDto>() : new global::System.Collections.Generic.List<global::Melteria.MiniEmr.LabAnswers.LabAnswerDto>();
                // Answers are grouped by question name and the last one in list order wins; two
                // answers for a question with values 12 then 13 yield that name mapped to 13.
                var answers = answerList
                    .GroupBy(x => x.QuestionName)
                    .ToDictionary(x => x.Key, x => x.Last().Value);
                // Web defaults set no dictionary key policy, so question names are written
                // unchanged as keys.
                AnswersJson = global::System.Text.Json.JsonSerializer.Serialize(answers, new global::System.Text.Json.JsonSerializerOptions(global::System.Text.Json.JsonSerializerDefaults.Web));
            }
        }

        // Save: replaces the order service's answers; the antiforgery token is checked.
        public async global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult> OnPostAsync([global::Microsoft.AspNetCore.Mvc.FromBody] global::System.Collections.Generic.Dictionary<string, string> answers) {
            var result = await _labQuestionnaireAppService.SaveAnswersAsync(OrderServiceId, PatientId == global::System.Guid.Empty ? null : PatientId, answers);
            return StatusCode(result.IsSuccess ? 204 : 400);
        }
    }
}

namespace Melteria.MiniEmr.Web.Menus
{
    public class MiniEmrMenuContributor : global::Volo.Abp.UI.Navigation.IMenuContributor
    {
        public async global::System.Threading.Tasks.Task ConfigureMenuAsync(global::Volo.Abp.UI.Navigation.MenuConfigurationContext context) {
            var l = context.GetLocalizer<global::Melteria.MiniEmr.Localization.MiniEmrResource>();

            // Only the menu named Main receives these items; other menus pass through untouched.
            if (context.Menu.Name == "Main")
            {
                await ConfigureMainMenuAsync(context, l);
            }
        }

        private global::System.Threading.Tasks.Task ConfigureMainMenuAsync(global::Volo.Abp.UI.Navigation.MenuConfigurationContext context, global::Microsoft.Extensions.Localization.IStringLocalizer l) {
            // The group has no URL and is shown only to signed-in users when the feature is
            // enabled.
            var miniEmrGroup = new global::Volo.Abp.UI.Navigation.ApplicationMenuItem(
                global::Melteria.MiniEmr.Web.Menus.MiniEmrMenus.MedicalRecord,
                l[@"Menu:MedicalRecord"],
                icon: @"fa fa-notes-medical"
            )
            .RequireAuthenticated()
            .RequireFeatures("MiniEmr.Enable");

            miniEmrGroup.AddItem(
                new global::Volo.Abp.UI.Navigation.ApplicationMenuItem(
                    global::Melteria.MiniEmr.Web.Menus.MiniEmrMenus.PatientVault,
                    l[@"Menu:PatientVault"],
                    url: @"/MiniEmr/Patients",
                    icon: @"fa fa-folder-open"
                ).RequireAuthenticated().RequirePermissions("MiniEmr.Vault")
            );

            context.Menu.AddItem(miniEmrGroup);

            // All work is synchronous, so a completed task is returned.
            return global::System.Threading.Tasks.Task.CompletedTask;
        }
    }

    /// <summary>
    /// Menu item names are built from one prefix, giving MiniEmr.MedicalRecord and
    /// MiniEmr.PatientVault.
    /// </summary>
    public class MiniEmrMenus
    {
        private const string Prefix = "MiniEmr";
        public const string MedicalRecord = Prefix + ".MedicalRecord";
        public const string PatientVault = Prefix + ".PatientVault";
    }
}
