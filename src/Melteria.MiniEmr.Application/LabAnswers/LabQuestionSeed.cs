/*
 * Builds the lab question rows for two services with fixed ids, each choice parsed from a
 * "value=label" string. Questions() makes new entities on every call; startup adds them once, when
 * the database is first created. Both services have a chronic question named "medications", and
 * prefill matches by name, so an answer saved under one service prefills the other.
 */
namespace Melteria.MiniEmr.LabAnswers;

// The questionnaires of two lab services, with a question of every type; choices are "value=label".
public static class LabQuestionSeed
{
    public static readonly Guid BloodCount = new("5b7e3c1a-0d44-4f0e-9a51-1c2f6e8d0b01");
    public static readonly Guid GlucoseTolerance = new("5b7e3c1a-0d44-4f0e-9a51-1c2f6e8d0b02");

    /// <summary>
    /// List order is not SortOrder order: fasting has SortOrder 1 but comes after medications,
    /// which has 2.
    /// </summary>
    public static List<LabQuestion> Questions() =>
    [
        Question(BloodCount, 2, "medications", "Regular medications", LabQuestionType.Text, false, true),
        Question(BloodCount, 1, "fasting", "Fasting for 8 hours?", LabQuestionType.Boolean, true, false, "true=Yes", "false=No"),
        Question(BloodCount, 3, "symptoms", "Symptoms", LabQuestionType.MultipleChoice, false, false, "fever=Fever", "fatigue=Fatigue"),
        Question(GlucoseTolerance, 1, "diabetes", "Diabetes", LabQuestionType.SingleChoice, true, true, "none=None", "type1=Type 1", "type2=Type 2"),
        Question(GlucoseTolerance, 2, "medications", "Regular medications", LabQuestionType.Text, false, true),
        Question(GlucoseTolerance, 3, "nausea", "Nausea after the drink", LabQuestionType.Rating, false, false, "1=1", "2=2", "3=3"),
    ];

    private static LabQuestion Question(Guid serviceId, int sortOrder, string name, string title, LabQuestionType type, bool isRequired, bool isChronic, params string[] choices) => new()
    {
        ServiceId = serviceId, SortOrder = sortOrder, Name = name, Title = title, Type = type, IsRequired = isRequired, IsChronic = isChronic,
        Choices = choices.Select((choice, index) => new LabQuestionChoice { Value = choice.Split('=')[0], Label = choice.Split('=')[1], SortOrder = index }).ToList()
    };
}
