namespace Melteria.MiniEmr.LabAnswers;

public interface ILabQuestionnaireAppService
{
    // A chronic question carries the patient's latest answer to it as PrefilledValue.
    Task<ServiceResult<List<LabQuestionnaireDto>>> GetQuestionnaireAsync(Guid? patientId, List<Guid> serviceIds);

    // The order service's answers in the order they were saved.
    Task<ServiceResult<List<LabAnswerDto>>> GetAnswersAsync(Guid orderServiceId);

    // Replaces the order service's answers, keyed by question name.
    Task<ServiceResult<List<LabAnswerDto>>> SaveAnswersAsync(Guid orderServiceId, Guid? patientId, Dictionary<string, string> answers);
}

public enum LabQuestionType { Text, SingleChoice, MultipleChoice, Boolean, Rating }

public record LabQuestionnaireDto(Guid ServiceId, List<LabQuestionnaireQuestionDto> Questions);

public record LabQuestionnaireQuestionDto(string Name, string Title, LabQuestionType Type, bool IsRequired, bool IsChronic, int SortOrder,
    List<LabQuestionnaireChoiceDto> Choices, string PrefilledValue);

public record LabQuestionnaireChoiceDto(string Value, string Label, int SortOrder);

public record LabAnswerDto(string QuestionName, string Value);
