/*
 * Builds a list that holds one transfer model, for the first company only, and fills it with that
 * company's transformations and the base model's transfer tasks. Any later companies are ignored.
 * The progress message is posted before the count check, so it still appears when the call then
 * throws.
 */
using System;
using System.Collections.Generic;

using Accelerator.Registry;
using Accelerator.Core.SSIS.Model;
using Accelerator.Core.SSIS.Repository;

namespace Accelerator.Core.TransferModels.Repository
{
	public class SingleModelFactory : IModelFactory
	{
		public List<TransferModel> CreateModels(List<AcceleratorCompany> companies)
		{
			Data.UIProgressMessages.Instance.AddMessage(Translator.TranslateUI("modelPreProcess", new LangContext[1]));

			List<TransferModel> models = new List<TransferModel>();

			if(companies.Count > 0)
			{
				TransferModel transferModel = new TransferModel(companies[0], PlatformRegistry.Instance.DatabasePlatform);
				models.Add(transferModel);

				List<ModelTransformation> transforms = SsisTransformationRepository.Instance.GetAllTransformations(companies[0]);
				transferModel.Transformations = transforms;
				transferModel.PreTransferTasks = BaseModel.Instance.GetTransferTasks();
			}else{
				// An empty list is rejected with ArgumentException, whereas the multi-company
				// factory would return an empty list.
				throw new ArgumentException("companies is empty (no companies exists)");
			}

			return models;
		}
	}
}
