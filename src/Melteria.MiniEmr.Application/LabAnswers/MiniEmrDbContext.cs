/*
 * Defines the EF Core model: questions with their choices, and saved answers. Answers hold no key
 * to a question; they refer to it by QuestionName. Their Id order stands for save order.
 */
using Microsoft.EntityFrameworkCore;

namespace Melteria.MiniEmr.LabAnswers;

public class MiniEmrDbContext(DbContextOptions<MiniEmrDbContext> options) : DbContext(options)
{
    public DbSet<LabQuestion> LabQuestions => Set<LabQuestion>();
    public DbSet<LabAnswer> LabAnswers => Set<LabAnswer>();
}

public class LabQuestion
{
    /// <summary>
    /// An int key named Id is database-generated by EF Core convention.
    /// </summary>
    public int Id { get; set; }
    public Guid ServiceId { get; set; }
    public string Name { get; set; }
    public string Title { get; set; }
    public LabQuestionType Type { get; set; }
    public bool IsRequired { get; set; }
    public bool IsChronic { get; set; }
    public int SortOrder { get; set; }
    /// <summary>
    /// With no inverse navigation, EF Core maps choices one-to-many through a shadow LabQuestionId
    /// foreign key.
    /// </summary>
    public List<LabQuestionChoice> Choices { get; set; } = new();
}

public class LabQuestionChoice
{
    public int Id { get; set; }
    public string Value { get; set; }
    public string Label { get; set; }
    public int SortOrder { get; set; }
}

// One saved answer; a greater Id was saved later.
public class LabAnswer
{
    public int Id { get; set; }
    public Guid OrderServiceId { get; set; }
    public Guid? PatientId { get; set; }
    public string QuestionName { get; set; }
    public string Value { get; set; }
    public DateTime CreationTime { get; set; }
}
