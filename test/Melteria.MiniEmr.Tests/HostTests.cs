/*
 * Runs the example host in memory with WebApplicationFactory and drives it over HTTP. Each client
 * gets its own host with a fresh SQLite file and the MiniEmr.Enable feature switched. The sign-in
 * route's cookie gives it the user's permission claims. Tests cover the emitted script tags, menu
 * and page access by permission and feature, and the lab answers dialog: sorting, rejected saves,
 * replaced answers and chronic prefill.
 */
using System.Net;
using System.Text.RegularExpressions;
using Melteria.MiniEmr.LabAnswers;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace Melteria.MiniEmr.Tests;

// The example host in-process on its own database, signed in as a user of its settings.
public class HostTests
{
    private static HttpClient SignIn(string user, bool feature = true)
    {
        // A new factory per call means a separate host. GetTempFileName makes an empty file;
        // EnsureCreated finds no tables, then creates and seeds them.
        var client = new WebApplicationFactory<Program>().WithWebHostBuilder(builder => builder
            .UseSetting("ConnectionStrings:MiniEmr", "Data Source=" + Path.GetTempFileName())
            .UseSetting("Features:MiniEmr.Enable", feature.ToString())).CreateClient();
        // The client keeps the sign-in cookie and follows the redirect to "/".
        client.GetAsync("/signin/" + user).Wait();
        return client;
    }

    private static string Dialog(Guid serviceId, int patient, int orderService) =>
        $"/MiniEmr/LabAnswers/EditModal?serviceId={serviceId}&patientId={new Guid(patient, 0, 0, new byte[8])}&orderServiceId={new Guid(orderService, 0, 0, new byte[8])}";

    private static async Task<HttpStatusCode> Save(HttpClient client, string dialog, string token, string answers) => (await client.SendAsync(
        new(HttpMethod.Post, dialog) { Content = new StringContent(answers, null, "application/json"), Headers = { { "RequestVerificationToken", token } } })).StatusCode;

    [Fact]
    public async Task PatientPageLoadsTheModuleScriptsFromItsBundle()
    {
        var client = SignIn("doctor");
        Assert.Contains("<script src=\"/Pages/MiniEmr/Patients/PatientEntityActions.js\"></script>", await client.GetStringAsync("/Patients"));
        Assert.Contains("'MiniEmr.Vault'", await client.GetStringAsync("/Pages/MiniEmr/Patients/PatientEntityActions.js"));
        Assert.Contains("labAnswersData", await client.GetStringAsync("/Pages/MiniEmr/LabAnswers/EditModal/Index.js"));
    }

    [Theory]
    [InlineData("doctor", true, true)]
    [InlineData("nurse", true, false)]
    [InlineData("doctor", false, false)]
    public async Task MenuAndPatientVaultNeedThePermissionAndTheFeature(string user, bool feature, bool shown)
    {
        var client = SignIn(user, feature);
        // The nurse lacks the permission. The doctor without the feature is refused too. Opening
        // the dialog depends on the feature alone.
        Assert.Equal(shown, (await client.GetStringAsync("/")).Contains("<i class=\"fa fa-notes-medical\"></i> Medical record"));
        Assert.Equal(shown ? HttpStatusCode.OK : HttpStatusCode.Forbidden, (await client.GetAsync("/MiniEmr/Patients")).StatusCode);
        Assert.Equal(feature, (await client.GetAsync(Dialog(LabQuestionSeed.BloodCount, 1, 1))).IsSuccessStatusCode);
    }

    [Fact]
    public async Task DialogShowsSortedQuestionsSavedAnswersAndChronicPrefill()
    {
        var client = SignIn("nurse");
        var dialog = Dialog(LabQuestionSeed.BloodCount, 1, 1);
        var html = await client.GetStringAsync(dialog);
        // Questions arrive in SortOrder (fasting 1, medications 2, symptoms 3) though the seed
        // lists medications first.
        Assert.Matches("questions: \\[\\{\"name\":\"fasting\",.*\\[\\{\"value\":\"true\",\"label\":\"Yes\"\\},.*\"medications\".*\"symptoms\"", html);
        var token = Regex.Match(html, "Token\" type=\"hidden\" value=\"([^\"]+)").Groups[1].Value;
        // A missing antiforgery token is rejected first. The next save fails because order service
        // 0 is Guid.Empty.
        Assert.Equal(HttpStatusCode.BadRequest, await Save(client, dialog, "", "{}"));
        Assert.Equal(HttpStatusCode.BadRequest, await Save(client, Dialog(LabQuestionSeed.BloodCount, 1, 0), token, "{}"));
        Assert.Equal(HttpStatusCode.NoContent, await Save(client, dialog, token, "{\"fasting\":\"true\"}"));
        // This save replaces the fasting answer, so only medications remains.
        Assert.Equal(HttpStatusCode.NoContent, await Save(client, dialog, token, "{\"medications\":\"aspirin\"}"));
        Assert.Contains("answers: {\"medications\":\"aspirin\"}", await client.GetStringAsync(dialog));

        var otherOrder = await client.GetStringAsync(Dialog(LabQuestionSeed.GlucoseTolerance, 1, 2));
        // Same patient, new order: the chronic answer is prefilled by name, while the new order
        // service has no saved answers.
        Assert.Contains("\"prefilledValue\":\"aspirin\"", otherOrder);
        Assert.Contains("answers: {}", otherOrder);
        // Patient 2 has no earlier answers, so nothing is prefilled.
        Assert.DoesNotContain("aspirin", await client.GetStringAsync(Dialog(LabQuestionSeed.GlucoseTolerance, 2, 3)));
    }
}
