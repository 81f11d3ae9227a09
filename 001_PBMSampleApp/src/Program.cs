/*
 * Connects to a SQL Server instance's policy store through the management libraries and prints a
 * read-only console report in sections: store settings, policies, conditions, object sets with
 * their target sets and levels, categories with their subscriptions, and each policy's evaluation
 * history. Every section reads from the single PolicyStore built at startup, which sits on a
 * SqlConnection wrapped in a SqlStoreConnection. Each section ends with a pause that waits for
 * Enter, so the user sets the pace. The code only reads properties and writes them out.
 */
using System;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Sdk.Sfc;
using Microsoft.SqlServer.Management.Dmf;

namespace PBMSampleApp
{
    class Program
    {
        /// <summary>
        /// The args are never read; the server comes only from the connection string below.
        /// </summary>
        static void Main(string[] args)
        {
            // Within the connection string, use the name of your server instance, username, and password.
            // SQL Server authentication or Windows authentication can be used.
            string strConnection = "server='sqlhost01.example\\SQL2K8_A';Trusted_Connection=true";
            // The SqlConnection is created empty, and its connection string is set afterwards
            // through the property.
            SqlConnection conDB = new SqlConnection();
            conDB.ConnectionString = strConnection;
            // PolicyStore accepts only a SqlStoreConnection, so the plain SqlConnection is wrapped
            // first.
            SqlStoreConnection conSQLDHE = new SqlStoreConnection(conDB);

            // Get Policy Store Info
            PolicyStore store = new PolicyStore(conSQLDHE);
            // Store-level settings are printed once. The bool and numeric values are turned into
            // text with ToString before being joined to their labels.
            Console.WriteLine("========================================================");
            Console.WriteLine("Policy Store Name:                    " + store.Name);
            Console.WriteLine("Policy Store Enabled:                 " + store.Enabled.ToString());
            Console.WriteLine("Policy Store History Retention(days): " + store.HistoryRetentionInDays.ToString());
            Console.WriteLine("Policy Store Log On Success:          " + store.LogOnSuccess.ToString());
            Console.WriteLine("========================================================");

            // Every pause uses ReadLine, so the run needs console input. If input is redirected
            // and has ended, ReadLine returns null at once and the report goes on without
            // stopping.
            Console.Write("Hit Enter to continue...");
            Console.ReadLine();

            // Get Policies
            Console.WriteLine("========================================================");
            // The count is printed before the same collection is enumerated below, so the header
            // and the number of entries that follow come from one collection.
            Console.WriteLine("Policy Count: " + store.Policies.Count);
            Console.WriteLine("--------------------------------------------------------");
            // Each policy's settings are joined into strings. AutomatedPolicyEvaluationMode, for
            // example, is shown as its enum name.
            foreach (Policy policy in store.Policies)
            {
                Console.WriteLine("   Policy Name:         " + policy.Name);
                Console.WriteLine("   Policy Eval Enabled: " + policy.Enabled.ToString());
                Console.WriteLine("   Policy Eval Mode:    " + policy.AutomatedPolicyEvaluationMode);
                Console.WriteLine("   Policy Category:     " + policy.PolicyCategory);
                Console.WriteLine("   Policy Cond:         " + policy.Condition);
                Console.WriteLine("   Policy Object Set:   " + policy.ObjectSet);
                Console.WriteLine("   ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
            }

            Console.WriteLine("========================================================");
            Console.Write("Hit Enter to continue...");
            Console.ReadLine();

            // Get Conditions
            Console.WriteLine("========================================================");
            Console.WriteLine("Condition Count: " + store.Conditions.Count);
            Console.WriteLine("--------------------------------------------------------");
            // Each condition shows its facet and whether it has a script. Its expression tree is
            // shown through its string form.
            foreach (Condition condition in store.Conditions)
            {
                Console.WriteLine("   Condition Name:       " + condition.Name);
                Console.WriteLine("   Condition Facet:      " + condition.Facet);
                Console.WriteLine("   Condition Has Script: " + condition.HasScript.ToString());
                Console.WriteLine("   Condition Expression: " + condition.ExpressionNode);
                Console.WriteLine("   ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
            }
            Console.WriteLine("========================================================");
            Console.Write("Hit Enter to continue...");
            Console.ReadLine();

            // Get ObjectSets
            Console.WriteLine("========================================================");
            Console.WriteLine("Object Set Count: " + store.ObjectSets.Count);
            // The policy count is repeated here next to the object set count, so the two can be
            // compared before the object sets are listed.
            Console.WriteLine("Policy Count:     " + store.Policies.Count);
            Console.Write("Hit Enter to continue...");
            Console.ReadLine();

            Console.WriteLine("========================================================");
            Console.WriteLine("Object Sets");
            Console.WriteLine("--------------------------------------------------------");
            foreach (ObjectSet objSet in store.ObjectSets)
            {
                Console.WriteLine("   Object Set Name:         " + objSet.Name);
                Console.WriteLine("   OS:Target Set            ");
                // Object sets nest target sets, which nest levels. The indent grows with each
                // level of nesting.
                foreach (TargetSet targetSet in objSet.TargetSets)
                {
                    Console.WriteLine("    TS:Root Level:            " + targetSet.RootLevel);
                    Console.WriteLine("    TS:Target Type:           " + targetSet.TargetType);
                    Console.WriteLine("    TS:Type Skeleton:         " + targetSet.TargetTypeSkeleton);
                    // The level header is printed only when a target set has levels, so an empty
                    // target set shows just its three TS lines.
                    if (0 != targetSet.Levels.Count)
                    {
                        Console.WriteLine("    TS:Target Set Level       ");
                    }
                    foreach (TargetSetLevel level in targetSet.Levels)
                    {
                        Console.WriteLine("        TSL: Name:                " + level.LevelName);
                        Console.WriteLine("        TSL:Target Type:          " + level.TargetType);
                        Console.WriteLine("        TSL: Condition:           " + level.Condition);
                    }
                }
                Console.WriteLine("--------------------------------------------------------");
            }
            Console.Write("Hit Enter to continue...");
            Console.ReadLine();

            // Get Categories
            Console.WriteLine("========================================================");
            // Categories are listed with their mandate flag. Subscriptions are not reached through
            // the category but are looked up in the store-wide list.
            Console.WriteLine("Category Count: " + store.PolicyCategories.Count);
            Console.WriteLine("--------------------------------------------------------");
            foreach (PolicyCategory Category in store.PolicyCategories)
            {
                Console.WriteLine("   Category Name:         " + Category.Name);
                Console.WriteLine("   Category Mandatory:    " + Category.MandateDatabaseSubscriptions);
                // Subscription targets are listed only for categories that do not mandate database
                // subscriptions. For a category with the mandate set, only its name and flag
                // appear.
                if (!Category.MandateDatabaseSubscriptions)
                    foreach (PolicyCategorySubscription PCSub in store.PolicyCategorySubscriptions)
                    {
                        // Subscriptions are matched to a category by name, so each category scans
                        // the whole subscription list. Three categories and ten subscriptions give
                        // thirty comparisons.
                        if (PCSub.PolicyCategory == Category.Name )
                        {
                            Console.WriteLine("         Category Sub Target:      " + PCSub.Target);
                        }
                    }
                
            }
            Console.WriteLine("========================================================");
            Console.Write("Hit Enter to continue...");
            Console.ReadLine();            

            // Get Policy Eval History
            Console.WriteLine("========================================================");
            Console.WriteLine("Policy Evaluation History");
            Console.WriteLine("--------------------------------------------------------");
            // This is a second pass over the same policies, now for history. A policy with no
            // history prints only its name line.
            foreach (Policy policy in store.Policies)
            {
                Console.WriteLine("   Policy Name:         " + policy.Name);
                if ( 0 < policy.EvaluationHistories.Count)
                    foreach (EvaluationHistory evalHist in policy.EvaluationHistories)
                    {
                        Console.WriteLine("    Eval Date:            " + evalHist.StartDate.ToString());
                        Console.WriteLine("    Policy Result:        " + evalHist.Result.ToString());
                        // Connection-level detail is printed only for evaluations that failed. A
                        // passing evaluation prints its date, its result and a separator line.
                        if (!evalHist.Result)
                            foreach (ConnectionEvaluationHistory connHist in evalHist.ConnectionEvaluationHistories)
                            {
                                Console.WriteLine("        Server:                " + connHist.ServerInstance);
                                Console.WriteLine("        Connection Result:     " + connHist.Result.ToString());
                                // Per-target details are printed only for failed connections, so
                                // the output drills down just along failures: evaluation, then
                                // server, then target with its result detail.
                                if (!connHist.Result)
                                    foreach (EvaluationDetail evalDetail in connHist.EvaluationDetails)
                                    {
                                        Console.WriteLine("          Target:     " + evalDetail.TargetQueryExpression);
                                        Console.WriteLine("          Result:     " + evalDetail.Result.ToString());
                                        Console.WriteLine("          Detail:     " + evalDetail.ResultDetail);
                                    }
                            }
                        Console.WriteLine("--------------------------------------------------------");
                    }
            }
            // This last pause holds the window open until Enter is pressed, then Main returns and
            // the program ends.
            Console.WriteLine("========================================================");
            Console.Write("Hit Enter to exit...");
            Console.ReadLine();          
        }
    }
}
