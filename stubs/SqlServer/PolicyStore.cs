// Stand-in for SQL Server: the policy store and its objects, as read from the store's JSON.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.SqlServer.Management.Sdk.Sfc;

namespace Microsoft.SqlServer.Management.Dmf
{
    public class PolicyStore
    {
        private SqlStoreConnection sqlStoreConnection;

        public PolicyStore()
        {
        }

        public PolicyStore(SqlStoreConnection connection)
        {
            SqlStoreConnection = connection;
        }

        /// <summary>
        /// Setting the connection fills the store from it, opening the connection if it is closed.
        /// </summary>
        [JsonIgnore]
        public SqlStoreConnection SqlStoreConnection
        {
            get { return sqlStoreConnection; }
            set
            {
                sqlStoreConnection = value;
                if (value.SqlConnection.Store == null)
                    value.SqlConnection.Open();
                PolicyStore read = JsonSerializer.Deserialize<PolicyStore>(value.SqlConnection.Store);
                Name = read.Name;
                Enabled = read.Enabled;
                HistoryRetentionInDays = read.HistoryRetentionInDays;
                LogOnSuccess = read.LogOnSuccess;
                Policies = read.Policies;
                Conditions = read.Conditions;
                ObjectSets = read.ObjectSets;
                PolicyCategories = read.PolicyCategories;
                PolicyCategorySubscriptions = read.PolicyCategorySubscriptions;
            }
        }

        public string Name { get; set; }
        public bool Enabled { get; set; }
        public int HistoryRetentionInDays { get; set; }
        public bool LogOnSuccess { get; set; }
        /// <summary>
        /// These are plain lists here, filled from the store's JSON, where SQL Server's policy
        /// store uses its own keyed collection types.
        /// </summary>
        public List<Policy> Policies { get; set; } = new();
        public List<Condition> Conditions { get; set; } = new();
        public List<ObjectSet> ObjectSets { get; set; } = new();
        public List<PolicyCategory> PolicyCategories { get; set; } = new();
        public List<PolicyCategorySubscription> PolicyCategorySubscriptions { get; set; } = new();

        public static FacetInfoCollection Facets => FacetInfoCollection.FromLibrary();
    }

    public class Policy
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
        /// <summary>
        /// This is a string here, where SQL Server's Policy uses an AutomatedPolicyEvaluationMode
        /// enum. Both print the mode's name, such as CheckOnSchedule.
        /// </summary>
        public string AutomatedPolicyEvaluationMode { get; set; }
        public string PolicyCategory { get; set; }
        public string Condition { get; set; }
        public string ObjectSet { get; set; }
        public List<EvaluationHistory> EvaluationHistories { get; set; } = new();
    }

    public class Condition
    {
        public string Name { get; set; }
        public string Facet { get; set; }
        public bool HasScript { get; set; }
        /// <summary>
        /// This holds the expression text as a string, where SQL Server's Condition holds an
        /// ExpressionNode object.
        /// </summary>
        public string ExpressionNode { get; set; }
    }

    public class ObjectSet
    {
        public string Name { get; set; }
        public List<TargetSet> TargetSets { get; set; } = new();
    }

    public class TargetSet
    {
        public string RootLevel { get; set; }
        public string TargetType { get; set; }
        public string TargetTypeSkeleton { get; set; }
        public List<TargetSetLevel> Levels { get; set; } = new();
    }

    public class TargetSetLevel
    {
        public string LevelName { get; set; }
        public string TargetType { get; set; }
        public string Condition { get; set; }
    }

    public class PolicyCategory
    {
        public string Name { get; set; }
        public bool MandateDatabaseSubscriptions { get; set; }
    }

    public class PolicyCategorySubscription
    {
        public string PolicyCategory { get; set; }
        public string Target { get; set; }
    }

    public class EvaluationHistory
    {
        public DateTime StartDate { get; set; }
        public bool Result { get; set; }
        public List<ConnectionEvaluationHistory> ConnectionEvaluationHistories { get; set; } = new();
    }

    public class ConnectionEvaluationHistory
    {
        public string ServerInstance { get; set; }
        public bool Result { get; set; }
        public List<EvaluationDetail> EvaluationDetails { get; set; } = new();
    }

    public class EvaluationDetail
    {
        public string TargetQueryExpression { get; set; }
        public bool Result { get; set; }
        public string ResultDetail { get; set; }
    }
}
