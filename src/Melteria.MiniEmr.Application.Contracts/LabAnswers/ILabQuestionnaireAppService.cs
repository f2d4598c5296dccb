namespace Melteria.MiniEmr.LabAnswers;

public interface ILabQuestionnaireAppService
{
    /// <summary>
    /// Each asked service with its questions; a chronic question carries the patient's latest answer
    /// to it as PrefilledValue when a patient id is given.
    /// </summary>
    Task<ServiceResult<List<LabQuestionnaireDto>>> GetQuestionnaireAsync(Guid? patientId, List<Guid> serviceIds);

    /// <summary>
    /// The order service's answers in the order they were saved.
    /// </summary>
    Task<ServiceResult<List<LabAnswerDto>>> GetAnswersAsync(Guid orderServiceId);

    /// <summary>
    /// Replaces the order service's answers, keyed by question name, for its patient.
    /// </summary>
    Task<ServiceResult<List<LabAnswerDto>>> SaveAnswersAsync(Guid orderServiceId, Guid? patientId, Dictionary<string, string> answers);
}

public enum LabQuestionType
{
    Text,
    SingleChoice,
    MultipleChoice,
    Boolean,
    Rating
}

public class LabQuestionnaireDto
{
    public Guid ServiceId { get; set; }
    public List<LabQuestionnaireQuestionDto> Questions { get; set; } = new();
}

public class LabQuestionnaireQuestionDto
{
    public string Name { get; set; }
    public string Title { get; set; }
    public LabQuestionType Type { get; set; }
    public bool IsRequired { get; set; }
    public bool IsChronic { get; set; }
    public int SortOrder { get; set; }
    public List<LabQuestionnaireChoiceDto> Choices { get; set; } = new();
    public string PrefilledValue { get; set; }
}

public class LabQuestionnaireChoiceDto
{
    public string Value { get; set; }
    public string Label { get; set; }
    public int SortOrder { get; set; }
}

public class LabAnswerDto
{
    public string QuestionName { get; set; }
    public string Value { get; set; }
}
