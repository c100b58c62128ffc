using System;
using TorteMex.PPS.Core;
using TorteMex.PPS.Core.Contracts;

namespace TorteMex.PPS.Plugin.Core
{
    /// <summary>
    /// This Attribute tells the system that this particular property is reportable
    /// for Campaign Run Sheets. Can take in a tag for identifying the property within
    /// the Campaign Run Sheet.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ReportDataAttribute : Attribute, IReportDataAttribute
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, so Tag is then null as well.
        /// </summary>
        string ReportNameValue;
        public ReportDataAttribute()
            :base()
        {

        }
        public ReportDataAttribute(string ReportV)
            : base()
        {
            ReportNameValue = ReportV;
        }
        public string Tag
        {
            get
            {
                return ReportNameValue;
            }
        }
    }
}
