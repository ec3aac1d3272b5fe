/*
 * Hydra model execution that picks the run directory layout by model kind and stores the run mode
 * alongside the base extra information.
 */
using System.IO;
using System.Xml.Linq;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Model.Hydraulic.Execution;

namespace FendaVia.Influx.Hydra.Execution
{
    public class HydraModelExecution : HydraulicModelExecution<HydraulicModel>
    {
        internal const string DirectoryName = "Hydra";
        internal const string RunDirectoryName = "RUN";
        private const string RunModePropertyName = "HydraRunMode";

        public HydraModelExecution()
            : base(DirectoryName)
        {
        }

        public override string RunDirectory
        {
            get
            {
                // Model must be a HydraModel, or the cast throws. Example: run number 7 gives the
                // model directory plus "7" for a Mages V1 model, and the model directory plus
                // "7/RUN" for any other model.
                if (((HydraModel)Model).MagesV1Model)
                {
                    return Path.Combine(HydraEnvironment.GetModelDirectory(Model.Name), this.RunNumber);
                }

                return Path.Combine(HydraEnvironment.GetModelDirectory(Model.Name), this.RunNumber, RunDirectoryName);
            }
        }

        internal HydraRunMode RunMode { get; set; }

        /// <inheritdoc />
        public override void SerializeExtraInformation(XElement element)
        {
            base.SerializeExtraInformation(element);
            element.AddAttribute(RunModePropertyName, this.RunMode);
        }

        /// <inheritdoc />
        public override void DeserializeExtraInformation(XElement element)
        {
            base.DeserializeExtraInformation(element);
            // Reads back the attribute written by SerializeExtraInformation and parses it into the
            // enum, so both must use the same property name.
            this.RunMode = element.Attribute(RunModePropertyName).Value.GetEnumValue<HydraRunMode>();
        }
    }
}
