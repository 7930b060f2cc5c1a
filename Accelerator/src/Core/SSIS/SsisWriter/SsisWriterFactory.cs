/*
 * Maps an SsisWriterType to a new writer instance on each call.
 */
using System;
using Accelerator.Core.TransferModels;

namespace Accelerator.Core.SSIS.SsisWriter
{
    public class SsisWriterFactory
    {
        public static ISsisTypeWriter GenerateTransformations(SsisWriterType key)
        {
            ISsisTypeWriter returnValue = null;
            switch (key)
            {
                case SsisWriterType.TypeA:
                    return new SsisTypeAWriter();
                case SsisWriterType.TypeB:
                    return new SsisTypeBWriter();
                case SsisWriterType.DynamicsGP:
                    return new SsisDynamicsGPWriter();
                case SsisWriterType.TypeC:
                    return new SsisTypeCWriter();
                case SsisWriterType.TypeD:
                    return new SsisTypeDWriter();
                case SsisWriterType.DynamicsAX:
                    return new SsisDynamicsAXWriter();
                case SsisWriterType.None:
                    // None is rejected with an exception, while a value not listed here reaches
                    // the default branch and yields null, because returnValue is never assigned.
                    throw new Exception("No Ssis type selected");
                default:
                    return returnValue;
            }
        }
    }
}
