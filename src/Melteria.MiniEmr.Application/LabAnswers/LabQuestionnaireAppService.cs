/*
 * Reads and writes lab questionnaires and answers through the EF Core context.
 * GetQuestionnaireAsync groups the requested services' questions. For chronic questions it adds
 * the patient's latest answer of the same name from any order. SaveAnswersAsync replaces one order
 * service's answers, then reads them back through GetAnswersAsync. Every result is a success
 * except a save with an empty order service id.
 */
using Microsoft.EntityFrameworkCore;
using Volo.Abp.DependencyInjection;

namespace Melteria.MiniEmr.LabAnswers;

public class LabQuestionnaireAppService(MiniEmrDbContext dbContext) : ILabQuestionnaireAppService, ITransientDependency
{
    public async Task<ServiceResult<List<LabQuestionnaireDto>>> GetQuestionnaireAsync(Guid? patientId, List<Guid> serviceIds)
    {
        var questions = await dbContext.LabQuestions.Include(q => q.Choices).Where(q => serviceIds.Contains(q.ServiceId)).ToListAsync();
        // One entry per requested id, in request order, even when a service has no questions. With
        // a duplicate id, questions go only to its first entry. Questions keep query order, not
        // SortOrder.
        var services = serviceIds.Select(serviceId => new LabQuestionnaireDto(serviceId, new())).ToList();
        foreach (var question in questions)
        {
            // A chronic condition stays: the patient's latest answer to the same question.
            var prefilledValue = question.IsChronic && patientId != null
                ? await dbContext.LabAnswers.Where(a => a.PatientId == patientId && a.QuestionName == question.Name)
                    .OrderByDescending(a => a.Id).Select(a => a.Value).FirstOrDefaultAsync()
                : null;
            services.First(s => s.ServiceId == question.ServiceId).Questions.Add(new(question.Name, question.Title, question.Type, question.IsRequired,
                question.IsChronic, question.SortOrder, question.Choices.Select(c => new LabQuestionnaireChoiceDto(c.Value, c.Label, c.SortOrder)).ToList(), prefilledValue));
        }
        return new(true, services);
    }

    public async Task<ServiceResult<List<LabAnswerDto>>> GetAnswersAsync(Guid orderServiceId)
    {
        var answers = await dbContext.LabAnswers.Where(a => a.OrderServiceId == orderServiceId).OrderBy(a => a.Id)
            .Select(a => new LabAnswerDto(a.QuestionName, a.Value)).ToListAsync();
        return new(true, answers);
    }

    public async Task<ServiceResult<List<LabAnswerDto>>> SaveAnswersAsync(Guid orderServiceId, Guid? patientId, Dictionary<string, string> answers)
    {
        if (orderServiceId == Guid.Empty) return new(false, null, "An order service id is required.");
        // Removal and insertion commit together in one SaveChangesAsync. An empty dictionary
        // clears the order service's answers. New rows get higher Ids than the removed ones.
        dbContext.LabAnswers.RemoveRange(dbContext.LabAnswers.Where(a => a.OrderServiceId == orderServiceId));
        dbContext.LabAnswers.AddRange(answers.Select(a => new LabAnswer
        {
            OrderServiceId = orderServiceId, PatientId = patientId, QuestionName = a.Key, Value = a.Value, CreationTime = DateTime.UtcNow
        }));
        await dbContext.SaveChangesAsync();
        return await GetAnswersAsync(orderServiceId);
    }
}
