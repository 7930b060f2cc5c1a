/*
 * Singleton that picks where base transformation definitions come from. Each method checks whether
 * AcceleratorRegistry's PlatformName is exactly "InMemory" and, if so, forwards to
 * InMemoryWrapperFacade; any other value, including a different letter case, goes to
 * SSISWrapperFacade. Both facades expose the same four calls, so callers get the same result types
 * whichever platform is active.
 */
using System.Collections.Generic;
using Accelerator.Core.SSIS.Wrapper;
using Accelerator.Registry;

namespace Accelerator.Core.SSIS.Model
{
    [System.Serializable]
    public class BaseModel
    {
        private static BaseModel instance;
        private BaseModel()
        {
        }

        /// <summary>
        /// The single instance is created when the type is first used, and the private constructor
        /// stops any other instance being made.
        /// </summary>
        static BaseModel()
        {
            instance = new BaseModel();
        }

        public static BaseModel Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Returns whatever list the chosen facade builds for the given company; no copying or
        /// filtering happens here.
        /// </summary>
        public List<ModelTransformation> GetBaseModel(AcceleratorCompany company)
        {
            if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
            {
                return InMemoryWrapperFacade.Instance.GetAllTransformationsForBase(company);
            }
            return SSISWrapperFacade.Instance.GetAllTransformationsForBase(company);
        }

        /// <summary>
        /// Same as the overload above, using the first company in CompanyRegistry, so at least one
        /// company must be registered.
        /// </summary>
        public List<ModelTransformation> GetBaseModel()
        {
            if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
            {
                return InMemoryWrapperFacade.Instance.GetAllTransformationsForBase(CompanyRegistry.Instance.Companies[0]);
            }
            return SSISWrapperFacade.Instance.GetAllTransformationsForBase(CompanyRegistry.Instance.Companies[0]);
        }

        /// <summary>
        /// Internal transformations take no company argument; SsisTransformationRepository loads
        /// them once, through this call, when it is built.
        /// </summary>
        public List<ModelTransformation> GetInternalBaseModel()
        {
            if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
            {
                return InMemoryWrapperFacade.Instance.GetAllInternalTransformationsForBase();
            }
            return SSISWrapperFacade.Instance.GetAllInternalTransformationsForBase();
        }

        /// <summary>
        /// Gives the tasks meant to run before the transfers, again taken from the facade that
        /// matches the platform.
        /// </summary>
        public List<PreTransferTask> GetTransferTasks()
        {
            if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
            {
                return InMemoryWrapperFacade.Instance.GetPreTransferTask();
            }
            return SSISWrapperFacade.Instance.GetPreTransferTask();
        }
    }
}
