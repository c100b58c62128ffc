/*
 * Marks properties with an optional string that the one-argument constructor stores and Tag
 * returns unchanged; with the parameterless constructor, Tag stays null.
 */
using System;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Plugin.Core
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ReportDataAttribute : Attribute, IReportDataAttribute
    {
        private string ReportNameValue;

        public ReportDataAttribute()
        {
        }

        public ReportDataAttribute(string ReportV)
        {
            ReportNameValue = ReportV;
        }

        public string Tag
        {
            get { return ReportNameValue; }
        }
    }
}
