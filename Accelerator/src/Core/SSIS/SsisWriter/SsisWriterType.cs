namespace Accelerator.Core.SSIS.SsisWriter
{


    /// <summary>
    /// Type A is standard transfer, which means one transfer per company of
    /// one VariantReferenceGuid.
    /// 
    /// Type B is a merge of type A transfers into one transfer without
    /// aggregation(unions, so no aggregation -- surrogate keys are generated)
    /// 
    /// Type C and Type D behave like type A and B but for incremental transfers
    /// 
    /// </summary>
    public enum SsisWriterType
    {
        None,
        TypeA,
        TypeB,
        DynamicsGP,
        TypeC,
        TypeD,
        DynamicsAX
    };
}
