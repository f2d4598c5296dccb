/*
 * Carries the order service id and the question and answer JSON that the view writes into a script
 * object.
 */
using Microsoft.AspNetCore.Mvc.RazorPages;
using Melteria.MiniEmr.Localization;

namespace Melteria.MiniEmr.Web.Pages.MiniEmr.LabAnswers.EditModal;

public class IndexModel : PageModel
{
    public string OrderServiceId { get; set; }
    /// <summary>
    /// Written unescaped into the script, so it must hold valid JSON.
    /// </summary>
    public string QuestionsJson { get; set; }
    public string AnswersJson { get; set; }
}
