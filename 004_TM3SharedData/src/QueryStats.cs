/*
 * Exposes a query execution's statistics as read-only properties. They carry component-model
 * attributes that property browsers use to group and describe them. Each getter reads
 * TMQLExec.Statistics at the moment it is called, so the values follow that execution's current
 * counts and times.
 */
using System;
using EXNPFileProcessingFoundation;
using System.ComponentModel;

namespace TM3SharedData
{
    class QueryStats
    {
        /// <summary>
        /// Source of every property value; nothing is copied or stored here.
        /// </summary>
        private TMQLExecute TMQLExec;
        public QueryStats(TMQLExecute TMQLExec)
        {
            this.TMQLExec = TMQLExec;
        }


        /// <summary>
        /// Every property shares this category, so they are grouped together.
        /// </summary>
        [Category("Query Statistics")]
        [ReadOnly(true)]
        [DefaultValue("")]
        [Description("Number of rows that were processed.")]
        public long RowsProcessed
        {
            get { return TMQLExec.Statistics.LinesProcessed; }
        }

        [Category("Query Statistics")]
        [ReadOnly(true)]
        [DefaultValue("")]
        [Description("Number of rows that were scanned.")]
        public long RowsScanned
        {
            get { return TMQLExec.Statistics.LinesScanned; }
        }

        [Category("Query Statistics")]
        [ReadOnly(true)]
        [DefaultValue("")]
        [Description("Number of rows that were found to be invalid.")]
        public long RowsInvalid
        {
            get { return TMQLExec.Statistics.LinesInvalid; }
        }

        [Category("Query Statistics")]
        [ReadOnly(true)]
        [DefaultValue("")]
        [Description("Date/Time when this query started.")]
        public DateTime StartTime
        {
            get { return TMQLExec.Statistics.StartTime; }
        }

        [Category("Query Statistics")]
        [ReadOnly(true)]
        [DefaultValue("")]
        [Description("Date/Time when this query completed.")]
        public DateTime EndTime
        {
            get { return TMQLExec.Statistics.EndTime; }
        }

        [Category("Query Statistics")]
        [ReadOnly(true)]
        [DefaultValue("")]
        [Description("Amount of time this query was active.")]
        public TimeSpan Duration
        {
            // Computed on each read rather than stored; for example, a start of 10:00:00 and an
            // end of 10:00:05 give five seconds.
            get { return TMQLExec.Statistics.EndTime - TMQLExec.Statistics.StartTime; }
        }
    }
}
