/*
 * Builds the string dictionaries that become extra fields of a log entry. GetAdditionalInfo merges
 * the pipe name, the source and seven engine call context fields with optional caller properties.
 * GetReloadInfo reads two ExecuteInfo fields, and GetReloadSummaryInfo starts from that dictionary
 * and appends the result, column count, times, error and progress counters. Values may be null,
 * because Dictionary accepts null values; only the keys must be unique.
 */
using System;
using System.Collections.Generic;

namespace IxroRa.Lanravia.PelraLor.Logging
{
    public static class AdditionalInfoHelper
    {
        public static IDictionary<string, string> GetAdditionalInfo(
            string pipeName, 
            string source, 
            EngineCallContext engineCallContext, 
            IDictionary<string, string> customLogProperties = null)
        {
            var info = new Dictionary<string, string>();
            info.Add("PipeName", pipeName);
            info.Add("Source", source);
            // engineCallContext must be non-null, since its properties are read without a check.
            info.Add("ReloadId", engineCallContext.ReloadId);
            info.Add("TenantId", engineCallContext.TenantId);
            info.Add("UserIdType", engineCallContext.UserIdType);
            info.Add("UserId", engineCallContext.UserId);
            info.Add("EngineSessionId", engineCallContext.EngineSessionId);
            info.Add("AppId", engineCallContext.AppId);
            info.Add("RequestGuid", engineCallContext.RequestGuid);
            if (customLogProperties != null)
            {
                foreach (var logProperty in customLogProperties)
                {
                    // Built-in keys win: a custom property named, say, "TenantId" is skipped
                    // instead of replacing the context value. The check also keeps Add from
                    // throwing on a duplicate key.
                    if (!info.ContainsKey(logProperty.Key))
                    {
                        info.Add(logProperty.Key, logProperty.Value);
                    }
                }
            }
            return info;
        }

        public static IDictionary<string, string> GetReloadInfo(ExecuteInfo executeInfo)
        {
            var info = new Dictionary<string, string>();
            info.Add("DataSourceId", executeInfo.DataSourceId);
            info.Add("ExecuteState", executeInfo.State.ToString());

            return info;
        }

        public static IDictionary<string, string> GetReloadSummaryInfo(ExecuteInfo executeInfo)
        {
            // Starting from GetReloadInfo puts DataSourceId and ExecuteState in every summary.
            // Progress is read without a null check, relying on the ExecuteInfo constructor having
            // created it.
            IDictionary<string, string> info = GetReloadInfo(executeInfo);
            info.Add("ExecuteResult", executeInfo.Result.ToString());
            info.Add("ColumnCount", executeInfo.ColumnCount.ToString());
            info.Add("StartTime", executeInfo.StartTimeString);
            info.Add("EndTime", executeInfo.EndTimeString);
            info.Add("Error", executeInfo.Error);
            info.Add("RowsRead", executeInfo.Progress.RowsRead.ToString());
            info.Add("BytesRead", executeInfo.Progress.BytesRead.ToString());
            
            return info;
        }
    }
}
