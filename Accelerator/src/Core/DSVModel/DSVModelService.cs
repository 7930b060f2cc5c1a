/*
 * Answers lookups over the tables and relationships held by the shared DSV model repository,
 * through one static instance. The service keeps no data of its own. Every call scans
 * DSVModelRepository.Instance.Tables as it stands at that moment, so results follow the
 * repository's latest refresh.
 */
using Accelerator.Registry;

namespace Accelerator.Core.DSVModel
{
    public class DSVModelService
    {
        private static DSVModelService instance;

        private DSVModelService()
        {
            
        }

        static DSVModelService() //static constructor
        {
            instance = new DSVModelService();
        }

        public static DSVModelService Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Returns the first table whose DSVName equals name exactly, or null when no table
        /// matches.
        /// </summary>
        public DSVTable FindTableFromLogicalName(string name)
        {
            DSVTable foundTable = null;
            foreach (DSVTable table in DSVModelRepository.Instance.Tables)
            {
                if (table.DSVName == name)
                {
                    foundTable = table;
                    break;
                }
            }
            return foundTable;
        }


        /// <summary>
        /// Only relationships stored on tables named sourceTable are examined; the first one whose
        /// DestinationTable equals destinationTable is returned, and the outer break stops the scan
        /// there.
        /// </summary>
        public DSVRelationship FindRelationship(string sourceTable, string destinationTable)
        {
            
            DSVRelationship foundRelation = null;
            foreach (DSVTable table in DSVModelRepository.Instance.Tables)
            {
                if (table.DSVName == sourceTable)
                {
                    foreach (DSVRelationship dsvRelation in table.Relationships)
                    {
                        if (dsvRelation.DestinationTable == destinationTable)
                        {
                            foundRelation = dsvRelation;
                            break;
                        }
                    }
                }

                if (foundRelation != null)
                {
                    break;
                }
            }
            
            return foundRelation;
        }

        /// <summary>
        /// Looks one hop past keyTable by running FindRelationship from each of keyTable's
        /// relationship destinations to levelTwoTable. With Sales→Customer and Customer→Region,
        /// keyTable Sales and levelTwoTable Region return the Customer→Region relationship, with
        /// SourceTable set to Customer.
        /// </summary>
        public DSVRelationship FindSecondLevelRelationship(string keyTable, string levelTwoTable)
        {

            DSVRelationship foundRelation = null;
            foreach (DSVTable table in DSVModelRepository.Instance.Tables)
            {
                if (table.DSVName == keyTable)
                {
                    foreach (DSVRelationship dsvRelation in table.Relationships)
                    {
                        foundRelation = FindRelationship(dsvRelation.DestinationTable, levelTwoTable);
                        if (foundRelation != null)
                        {
                            foundRelation.SourceTable = dsvRelation.DestinationTable;
                            break;
                        }
                    }
                }
                
                if (foundRelation != null)
                {
                    break;
                }
            }

            return foundRelation;
        }
    }
}
