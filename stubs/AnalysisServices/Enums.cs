// Stand-in for the Analysis Services management library (AMO): the enumerations the code uses.
namespace Microsoft.AnalysisServices
{
    /// <summary>
    /// AMO's enumeration also has values such as None, ByAccount, FirstChild and LastNonEmpty,
    /// which this stub lacks.
    /// </summary>
    public enum AggregationFunction
    {
        Sum,
        Count,
        Min,
        Max,
        DistinctCount
    }

    public enum AttributeType
    {
        Regular,
        Date,
        Days,
        Months,
        Quarters,
        Years,
        Text,
        Dimension,
        RegularDesignIsNameKey
    }

    public enum AttributeUsage
    {
        Regular,
        Key,
        Parent
    }

    public enum OrderBy
    {
        Key,
        AttributeKey
    }

    public enum DimensionType
    {
        Regular,
        Time
    }

    public enum DimensionStorageMode
    {
        Molap
    }

    public enum StorageMode
    {
        Molap
    }

    public enum MeasureDataType
    {
        Inherited,
        BigInt,
        Integer,
        Numeric
    }

    public enum MeasureGroupAttributeType
    {
        Regular,
        Granularity
    }

    public enum ReferenceDimensionMaterialization
    {
        Indirect,
        Regular
    }

    public enum CalculationType
    {
        Member
    }

    public enum NullProcessing
    {
        Automatic,
        ZeroOrBlank,
        UnknownMember
    }

    public enum InvalidXmlCharacters
    {
        Preserve,
        Remove
    }

    public enum UnknownMemberBehavior
    {
        Visible,
        Hidden
    }

    public enum UpdateOptions
    {
        Default,
        ExpandFull,
        AlterDependents
    }

    /// <summary>
    /// ProcessFull is the only process type here, while AMO also offers ProcessDefault,
    /// ProcessData, ProcessUpdate and others.
    /// </summary>
    public enum ProcessType
    {
        ProcessFull
    }

    public enum ErrorOption
    {
        IgnoreError,
        ReportAndContinue,
        ReportAndStop
    }

    public enum KeyErrorAction
    {
        ConvertToUnknown,
        DiscardRecord
    }

    public enum KeyErrorLimitAction
    {
        StopProcessing,
        StopLogging
    }

    public enum ReadAccess
    {
        None,
        Allowed
    }

    public enum ReadDefinitionAccess
    {
        None,
        Basic,
        Allowed
    }

    public enum ActionType
    {
        DrillThrough
    }

    public enum ActionTargetType
    {
        Cube,
        Cells
    }

    public enum ServerEdition
    {
        Standard,
        Enterprise,
        Developer,
        Evaluation
    }
}
