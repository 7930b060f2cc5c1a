/*
 * Builds one transfer model per company, in list order, after posting a translated pre-processing
 * progress message. Each model gets that company's transformations from the transformation
 * repository and the transfer task list from the base model. An empty company list returns an
 * empty list rather than failing.
 */
using System.Collections.Generic;

using Accelerator.Registry;
using Accelerator.Core.SSIS.Model;
using Accelerator.Core.SSIS.Repository;

namespace Accelerator.Core.TransferModels.Repository
{

	public class MultiModelFactory : IModelFactory
	{
		public List<TransferModel> CreateModels(List<AcceleratorCompany> companies)
		{
			List<TransferModel> models = new List<TransferModel>();

			Data.UIProgressMessages.Instance.AddMessage(Translator.TranslateUI("modelPreProcess", new LangContext[1]));

			//load transformations for every company
			foreach (AcceleratorCompany company in companies)
			{
				TransferModel transferModel = new TransferModel(company, PlatformRegistry.Instance.DatabasePlatform);
				models.Add(transferModel);

				List<ModelTransformation> transforms = SsisTransformationRepository.Instance.GetAllTransformations(company);
				transferModel.Transformations = transforms;
				transferModel.PreTransferTasks = BaseModel.Instance.GetTransferTasks();
			}

			return models;
		}
	}
}
