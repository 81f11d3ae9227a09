/*
 * Each test runs a sample program through its entry point, reads the console text it produced and
 * checks it against the JSON policy store named by POLICY_STORE_FILE. Run sets that variable,
 * Console.Out and Console.In before each call, and these settings are process-wide. The report
 * tests check section values and which conditional branches print. The failure test names a store
 * file that does not exist. The facet test checks the order and format of the facet list.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs each program through its own Main against the sample policy store, with Enter on standard input.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Returns all console output of the program's Main. Eight newlines on standard input
        /// answer Enter prompts, such as the closing "Hit Enter to exit...", so the program does
        /// not wait for a keyboard.
        /// </summary>
        static string Run(string program, string storeFile)
        {
            Environment.SetEnvironmentVariable("POLICY_STORE_FILE", storeFile);
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new StringReader(new string('\n', 8)));
            try
            {
                // Main gets an empty argument array, and reflection wraps any exception it throws
                // in a TargetInvocationException.
                Assembly.Load(program).EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            catch (TargetInvocationException e)
            {
                // Rethrowing the inner exception lets a test assert on the program's own exception
                // type and message, though the stack trace now starts here.
                throw e.InnerException;
            }
            return output.ToString();
        }

        static string Report() => Run("PBMSampleApp", Path.Combine(AppContext.BaseDirectory, "store.json"));

        [Fact]
        public void ReportShowsTheStoreInEachSection()
        {
            string report = Report();

            Assert.Contains("Policy Store Name:                    SQL2K8_A", report);
            Assert.Contains("Policy Store History Retention(days): 30", report);
            Assert.Contains("Policy Count: 2", report);
            Assert.Contains("   Policy Eval Mode:    CheckOnSchedule", report);
            Assert.Contains("   Policy Object Set:   Password Policy_ObjectSet", report);
            Assert.Contains("   Condition Expression: @AutoClose = False()", report);
            Assert.Contains("   Condition Has Script: True", report);
            Assert.Contains("Object Set Count: 2", report);
            Assert.Contains("        TSL: Condition:           User Databases", report);
            Assert.Contains("   Category Mandatory:    True", report);
            // Concatenation formats the DateTime with the current culture, so this expected text
            // follows the machine's date format.
            Assert.Contains("    Eval Date:            " + new DateTime(2026, 12, 7, 2, 0, 0), report);
            Assert.EndsWith("Hit Enter to exit...", report);
        }

        [Fact]
        public void ReportPrintsOnlyTheBranchesItsFlagsAllow()
        {
            // Carriage returns are stripped before the multi-line check below, so it passes
            // whether console newlines are \n or \r\n.
            string report = Report();

            // Subscriptions only under the category that does not mandate them.
            Assert.Contains("   Category Name:         Performance\n   Category Mandatory:    False\n" +
                "         Category Sub Target:      Server/Database[@Name='Inventory']", report.Replace("\r", ""));
            // Exactly one subscription line means the category that mandates subscriptions printed
            // none.
            Assert.Single(Regex.Matches(report, "Category Sub Target:"));
            // Connections only under the failed evaluation, details only under its failed connection.
            Assert.Equal(2, Regex.Matches(report, "Server: ").Count);
            // Ten spaces right before "Target:" match only detail-level lines, not "Category Sub
            // Target:" lines, which have a single space there.
            Assert.Single(Regex.Matches(report, " {10}Target:"));
            Assert.Contains("          Detail:     AutoClose = True, expected False", report);
            // The level heading only for the target set that has levels.
            Assert.Single(Regex.Matches(report, "TS:Target Set Level"));
        }

        [Fact]
        public void ReportThrowsNamingTheServerWhenTheStoreCannotBeReached()
        {
            // ThrowsAny accepts any exception type, so only the message is checked, and it must
            // name the server from the connection string.
            Exception e = Assert.ThrowsAny<Exception>(() => Run("PBMSampleApp", "missing-store.json"));

            Assert.Contains("sqlhost01.example\\SQL2K8_A", e.Message);
        }

        [Fact]
        public void FacetListIsSortedWithEachPropertysConfigurability()
        {
            // RemoveEmptyEntries drops blank lines, so lines[0] and lines.Last() are the first and
            // last lines with text.
            string[] lines = Run("ListConfigurableFacetProperties", Path.Combine(AppContext.BaseDirectory, "store.json"))
                .Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

            string[] facets = lines.Where(l => l.StartsWith("FACET: ")).ToArray();
            // This passes only if the FACET lines already appear in current-culture sorted order.
            Assert.Equal(facets.OrderBy(f => f, StringComparer.CurrentCulture), facets);
            Assert.True(facets.Length > 80);
            Assert.Equal("FACET: Application Role", lines[0]);
            // The line after a facet heading pairs each property with True or False, comma
            // separated.
            Assert.Equal("CreateDate-False, DateLastModified-False, DefaultSchema-True, ID-False, Name-False", lines[1]);
            Assert.Equal("-- End Of List --", lines.Last());
        }
    }
}
