/*
 * Declares the transformer contract that turns a station and plan into a fill script, its result
 * statuses, and the delegates for its start, progress and finish events. The interface fixes only
 * signatures, and it extends IDisposable, so callers must dispose each instance they create.
 */
using System;
using System.Reflection;

namespace TorteMex.FillLoaderEngine.Transformer
{
    public enum TransformGenerationStatus
    {
        /// <summary>
        /// Aborted has value 0, so a default status reads as Aborted rather than Unknown.
        /// </summary>
        Aborted,
        Success,
        Success_With_Warnings,
        Failure,
        Unknown,
        PR51Plan,
        InvalidPlan,
        // The other spellings of the programming plug-in's engines: a transformed RF-7800S plan is a success.
        Succeeded = Success,
        SprPlan = Success,
        Failed = Failure
    };

    public delegate void StartedHandler();

    public delegate void FinishedHandler(TransformGenerationStatus result,String info);

    public delegate void ProgressHandler(int value, int max);

    public interface ITransformerStatus
    {
        event StartedHandler TransformStarted;
        event FinishedHandler TransformFinished;
        event ProgressHandler TransformProgress;
    }

    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
    public interface ITransformer : ITransformerStatus, IDisposable
    {
        void SetWorkingData(ProgrammableStation station, RPAPlan plan);

        void PrepareFillScript();

        void AbortTransformation();

        FillScript GetFillScript();

        bool IsRadioTypeSupported(string radioTypeFromPlan);

        bool IsPlanSupported(RPAPlan plan);

        string[] GetSupportedFirmwares(string radioType);

        string StationName { get; }

        /// <summary>
        /// RadioRev is the only property here with a setter.
        /// </summary>
        string RadioRev { get; set; }

        string ClosestFirmwareVersion { get; }

        string PlanPath { get; }

        bool ScriptGenerationInProgress { get; }

        bool ScriptGenerationDone { get; }

        string[] SupportedRadioTypes { get; }

        string[] SupportedPlanVersions { get; }
    };
}
