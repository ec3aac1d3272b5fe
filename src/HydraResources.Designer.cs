namespace FendaVia.Influx.Hydra {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class HydraResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal HydraResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FendaVia.Influx.Hydra.HydraResources", typeof(HydraResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Severe error reading the rainfall input data from the standard rainfall boundary conditions. Check that the data are correct..
        /// </summary>
        internal static string BadRainInput {
            get {
                return ResourceManager.GetString("BadRainInput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Boundaries conditions.
        /// </summary>
        internal static string BoundariesConditions {
            get {
                return ResourceManager.GetString("BoundariesConditions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Boundaries conditions.
        /// </summary>
        internal static string BoundaryConditions {
            get {
                return ResourceManager.GetString("BoundaryConditions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Condition generation.
        /// </summary>
        internal static string ConditionGeneration {
            get {
                return ResourceManager.GetString("ConditionGeneration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duration of data [desde, hasta] being prolonged.
        /// </summary>
        internal static string DataProlongationLimit {
            get {
                return ResourceManager.GetString("DataProlongationLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defaulting.
        /// </summary>
        internal static string Defaulting {
            get {
                return ResourceManager.GetString("Defaulting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downwards.
        /// </summary>
        internal static string Downwards {
            get {
                return ResourceManager.GetString("Downwards", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydraulic process ended..
        /// </summary>
        internal static string EndOfHydraProcess {
            get {
                return ResourceManager.GetString("EndOfHydraProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydra.exe.
        /// </summary>
        internal static string ExecutableProfileName {
            get {
                return ResourceManager.GetString("ExecutableProfileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydra osHydraulics: Hydraulic branches.
        /// </summary>
        internal static string ExportDefinitionLabelHydraBranch {
            get {
                return ResourceManager.GetString("ExportDefinitionLabelHydraBranch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydra osHydraulics: Hydraulic Results.
        /// </summary>
        internal static string ExportDefinitionLabelHydraRtc {
            get {
                return ResourceManager.GetString("ExportDefinitionLabelHydraRtc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydra osHydraulics: Boundaries conditions.
        /// </summary>
        internal static string ExportDefinitionLabelHydraVariableConditionalTimeSeries {
            get {
                return ResourceManager.GetString("ExportDefinitionLabelHydraVariableConditionalTimeSeries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydra config dry weather inflow.
        /// </summary>
        internal static string FieldHydraDryWeatherInflowConfiguration {
            get {
                return ResourceManager.GetString("FieldHydraDryWeatherInflowConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydra rain boundary configurations.
        /// </summary>
        internal static string FieldHydraRainBoundaryConfigurations {
            get {
                return ResourceManager.GetString("FieldHydraRainBoundaryConfigurations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydra Storage Tank Level Initial Condition.
        /// </summary>
        internal static string FieldHydraStorageTankLevelInitialConditions {
            get {
                return ResourceManager.GetString("FieldHydraStorageTankLevelInitialConditions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydra variable boundary configurations.
        /// </summary>
        internal static string FieldHydraVariableBoundaryConfigurations {
            get {
                return ResourceManager.GetString("FieldHydraVariableBoundaryConfigurations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Flow boundary condition with wrong node type.
        /// </summary>
        internal static string FlowBoundaryConditionWithWrongNodeTypeError {
            get {
                return ResourceManager.GetString("FlowBoundaryConditionWithWrongNodeTypeError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Branchs.
        /// </summary>
        internal static string FolderBranchs {
            get {
                return ResourceManager.GetString("FolderBranchs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dry weather.
        /// </summary>
        internal static string FolderDryWeather {
            get {
                return ResourceManager.GetString("FolderDryWeather", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Equipment constraints.
        /// </summary>
        internal static string FolderEquipmentConstraints {
            get {
                return ResourceManager.GetString("FolderEquipmentConstraints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Equipment pumps.
        /// </summary>
        internal static string FolderEquipmentPumps {
            get {
                return ResourceManager.GetString("FolderEquipmentPumps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Storage Tanks.
        /// </summary>
        internal static string FolderEquipmentStorageTanks {
            get {
                return ResourceManager.GetString("FolderEquipmentStorageTanks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Equipment valves.
        /// </summary>
        internal static string FolderEquipmentValves {
            get {
                return ResourceManager.GetString("FolderEquipmentValves", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Weirs.
        /// </summary>
        internal static string FolderEquipmentWeirs {
            get {
                return ResourceManager.GetString("FolderEquipmentWeirs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Executions configurations.
        /// </summary>
        internal static string FolderExecutionsConfigurations {
            get {
                return ResourceManager.GetString("FolderExecutionsConfigurations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Plan boundary condition.
        /// </summary>
        internal static string FolderFlowRates {
            get {
                return ResourceManager.GetString("FolderFlowRates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initial conditions.
        /// </summary>
        internal static string FolderInitialConditions {
            get {
                return ResourceManager.GetString("FolderInitialConditions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Level boundary condition.
        /// </summary>
        internal static string FolderLevel {
            get {
                return ResourceManager.GetString("FolderLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Real time control rules (RTC).
        /// </summary>
        internal static string FolderRealTimeControl {
            get {
                return ResourceManager.GetString("FolderRealTimeControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Results.
        /// </summary>
        internal static string FolderResults {
            get {
                return ResourceManager.GetString("FolderResults", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydra specifics.
        /// </summary>
        internal static string FolderSpecificsHydra {
            get {
                return ResourceManager.GetString("FolderSpecificsHydra", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rainfall specifics.
        /// </summary>
        internal static string FolderSpecificsRainfall {
            get {
                return ResourceManager.GetString("FolderSpecificsRainfall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rainfall.
        /// </summary>
        internal static string FolderStandardsRainfall {
            get {
                return ResourceManager.GetString("FolderStandardsRainfall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duration of data [desde, hasta] being prolonged.
        /// </summary>
        internal static string ForecastProlongationLimit {
            get {
                return ResourceManager.GetString("ForecastProlongationLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generation condition over the timeseries with Id {2} in level variable, zone {0}, output {1}.
        /// </summary>
        internal static string GenerationConditionTimeSeries {
            get {
                return ResourceManager.GetString("GenerationConditionTimeSeries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generation condition over the output {1}, variable Id {2}, zone {0}..
        /// </summary>
        internal static string GenerationConditionValue {
            get {
                return ResourceManager.GetString("GenerationConditionValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydra model global config.
        /// </summary>
        internal static string GlobalSettings {
            get {
                return ResourceManager.GetString("GlobalSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duration of data [desde, hasta] being prolonged.
        /// </summary>
        internal static string HindcastProlongationLimit {
            get {
                return ResourceManager.GetString("HindcastProlongationLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hotstart save offset.
        /// </summary>
        internal static string HotstartSaveOffset {
            get {
                return ResourceManager.GetString("HotstartSaveOffset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The hotstart save offset should not be greater than the duration in hindcast.
        /// </summary>
        internal static string HotstartSaveOffsetIsGreaterThanHindcastError {
            get {
                return ResourceManager.GetString("HotstartSaveOffsetIsGreaterThanHindcastError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Branchs.
        /// </summary>
        internal static string HydraBranch {
            get {
                return ResourceManager.GetString("HydraBranch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydra flow boundary configuration.
        /// </summary>
        internal static string HydraFlowBoundaryConfiguration {
            get {
                return ResourceManager.GetString("HydraFlowBoundaryConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydra level boundary configuration.
        /// </summary>
        internal static string HydraLevelBoundaryConfiguration {
            get {
                return ResourceManager.GetString("HydraLevelBoundaryConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydraulic model.
        /// </summary>
        internal static string HydraModel {
            get {
                return ResourceManager.GetString("HydraModel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Starting hydraulic process..
        /// </summary>
        internal static string HydraProcessStarted {
            get {
                return ResourceManager.GetString("HydraProcessStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pumps.
        /// </summary>
        internal static string HydraPump {
            get {
                return ResourceManager.GetString("HydraPump", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pump regulator.
        /// </summary>
        internal static string HydraPumpControlRule {
            get {
                return ResourceManager.GetString("HydraPumpControlRule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydra rain boundary configuration.
        /// </summary>
        internal static string HydraRainBoundaryConfiguration {
            get {
                return ResourceManager.GetString("HydraRainBoundaryConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydra rain boundary configuration.
        /// </summary>
        internal static string HydraRunConfiguration {
            get {
                return ResourceManager.GetString("HydraRunConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to One rain boundary configuration per scheduler is allow..
        /// </summary>
        internal static string HydraRunConfigurationManyHydraRainBoundaryConfigurationError {
            get {
                return ResourceManager.GetString("HydraRunConfigurationManyHydraRainBoundaryConfigurationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to At least one rain boundary configuration is required..
        /// </summary>
        internal static string HydraRunConfigurationNoHydraRainBoundaryConfigurationError {
            get {
                return ResourceManager.GetString("HydraRunConfigurationNoHydraRainBoundaryConfigurationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydra run mode.
        /// </summary>
        internal static string HydraRunMode {
            get {
                return ResourceManager.GetString("HydraRunMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Storage Tanks.
        /// </summary>
        internal static string HydraStorageTank {
            get {
                return ResourceManager.GetString("HydraStorageTank", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Storage Tank Level Initial Condition.
        /// </summary>
        internal static string HydraStorageTankLevelInitialCondition {
            get {
                return ResourceManager.GetString("HydraStorageTankLevelInitialCondition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Storage Tank Level Initial Conditions.
        /// </summary>
        internal static string HydraStorageTankLevelInitialConditions {
            get {
                return ResourceManager.GetString("HydraStorageTankLevelInitialConditions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Valve.
        /// </summary>
        internal static string HydraValve {
            get {
                return ResourceManager.GetString("HydraValve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Valve regulator.
        /// </summary>
        internal static string HydraValveControlRule {
            get {
                return ResourceManager.GetString("HydraValveControlRule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydra variable boundary configuration.
        /// </summary>
        internal static string HydraVariableBoundaryConfiguration {
            get {
                return ResourceManager.GetString("HydraVariableBoundaryConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Weirs.
        /// </summary>
        internal static string HydraWeir {
            get {
                return ResourceManager.GetString("HydraWeir", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydrologic inflow timeseries with Id {0}.
        /// </summary>
        internal static string HydrologicInflowTimeSeries {
            get {
                return ResourceManager.GetString("HydrologicInflowTimeSeries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initial conditions.
        /// </summary>
        internal static string InitialConditions {
            get {
                return ResourceManager.GetString("InitialConditions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inputs data timestep.
        /// </summary>
        internal static string InputDataTimeStep {
            get {
                return ResourceManager.GetString("InputDataTimeStep", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid model name.
        /// </summary>
        internal static string InvalidModelName {
            get {
                return ResourceManager.GetString("InvalidModelName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydraulic branch id {0} : {1}.
        /// </summary>
        internal static string LabelBranch {
            get {
                return ResourceManager.GetString("LabelBranch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydraulic input/output element id {0} : {1}.
        /// </summary>
        internal static string LabelEquipment {
            get {
                return ResourceManager.GetString("LabelEquipment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Id : {0}, Name : {1}.
        /// </summary>
        internal static string LabelHydra {
            get {
                return ResourceManager.GetString("LabelHydra", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Model Id = {0}, Name = {1}.
        /// </summary>
        internal static string LabelHydraModel {
            get {
                return ResourceManager.GetString("LabelHydraModel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pump id {0} : {1}.
        /// </summary>
        internal static string LabelPump {
            get {
                return ResourceManager.GetString("LabelPump", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pump regulator id {0} : {1}.
        /// </summary>
        internal static string LabelPumpRegulator {
            get {
                return ResourceManager.GetString("LabelPumpRegulator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Storage tank id {0} : {1}.
        /// </summary>
        internal static string LabelStorageTank {
            get {
                return ResourceManager.GetString("LabelStorageTank", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Valve id {0} : {1}.
        /// </summary>
        internal static string LabelValve {
            get {
                return ResourceManager.GetString("LabelValve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Valve regulator id {0} : {1}.
        /// </summary>
        internal static string LabelValveRegulator {
            get {
                return ResourceManager.GetString("LabelValveRegulator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Weir id {0} : {1}.
        /// </summary>
        internal static string LabelWeir {
            get {
                return ResourceManager.GetString("LabelWeir", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Level boundary condition with wrong node type.
        /// </summary>
        internal static string LevelBoundaryConditionWithWrongNodeTypeError {
            get {
                return ResourceManager.GetString("LevelBoundaryConditionWithWrongNodeTypeError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Level input.
        /// </summary>
        internal static string LevelInput {
            get {
                return ResourceManager.GetString("LevelInput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Level input.
        /// </summary>
        internal static string LevelInputRequired {
            get {
                return ResourceManager.GetString("LevelInputRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Level input timeseries needed.
        /// </summary>
        internal static string LevelInputTimeSeriesRequired {
            get {
                return ResourceManager.GetString("LevelInputTimeSeriesRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Level percentage timeseries with Id {0}.
        /// </summary>
        internal static string LevelPercentageTimeSeries {
            get {
                return ResourceManager.GetString("LevelPercentageTimeSeries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mages v1.
        /// </summary>
        internal static string MagesV1Model {
            get {
                return ResourceManager.GetString("MagesV1Model", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max ageing.
        /// </summary>
        internal static string MaxAgeing {
            get {
                return ResourceManager.GetString("MaxAgeing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Model folder.
        /// </summary>
        internal static string ModelFolder {
            get {
                return ResourceManager.GetString("ModelFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydra model folder path is null or not valid..
        /// </summary>
        internal static string ModelFolderPathError {
            get {
                return ResourceManager.GetString("ModelFolderPathError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Branches ({0}) and equipments ({1}) with null or empty names. All of them require a valid unique name and identifiers that should not conflit between different equipment types..
        /// </summary>
        internal static string NamesRequired {
            get {
                return ResourceManager.GetString("NamesRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Only standard or specific rain boundary conditions were found, but there must be only one rain boundary condition..
        /// </summary>
        internal static string OnlyStandardOrSpecificRainBoundariesConditions {
            get {
                return ResourceManager.GetString("OnlyStandardOrSpecificRainBoundariesConditions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parameters.
        /// </summary>
        internal static string Parameters {
            get {
                return ResourceManager.GetString("Parameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rainfall data scale is missing rain input data between ({0} and {1}).
        /// </summary>
        internal static string RainDataScale {
            get {
                return ResourceManager.GetString("RainDataScale", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rain model.
        /// </summary>
        internal static string RainModel {
            get {
                return ResourceManager.GetString("RainModel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rainfall timestep.
        /// </summary>
        internal static string RainStep {
            get {
                return ResourceManager.GetString("RainStep", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rainfall timeserie.
        /// </summary>
        internal static string RainTimeSeries {
            get {
                return ResourceManager.GetString("RainTimeSeries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report step.
        /// </summary>
        internal static string ReportStep {
            get {
                return ResourceManager.GetString("ReportStep", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Results.
        /// </summary>
        internal static string Results {
            get {
                return ResourceManager.GetString("Results", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Node, branch and equipment results.
        /// </summary>
        internal static string ResultsTimeSeries {
            get {
                return ResourceManager.GetString("ResultsTimeSeries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Run period configured in scheduler is not a multiple of hotstart save offset..
        /// </summary>
        internal static string RunConfigurationSchedulerPeriodDiffersHotstartSaveOffsetError {
            get {
                return ResourceManager.GetString("RunConfigurationSchedulerPeriodDiffersHotstartSaveOffsetError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to At {0}, starting the process for hydraulic model {1}..
        /// </summary>
        internal static string StartingHydraProcess {
            get {
                return ResourceManager.GetString("StartingHydraProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hydra storage tank level initial condition collection.
        /// </summary>
        internal static string StorageTankLevelsInitialConditionCollection {
            get {
                return ResourceManager.GetString("StorageTankLevelsInitialConditionCollection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Storage tank name.
        /// </summary>
        internal static string StorageTankName {
            get {
                return ResourceManager.GetString("StorageTankName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SubModel.
        /// </summary>
        internal static string SubModel {
            get {
                return ResourceManager.GetString("SubModel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time series.
        /// </summary>
        internal static string TimeSeries {
            get {
                return ResourceManager.GetString("TimeSeries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        internal static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Upwards.
        /// </summary>
        internal static string Upwards {
            get {
                return ResourceManager.GetString("Upwards", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use complex mode timeseries.
        /// </summary>
        internal static string UseComplexModeTimeSeries {
            get {
                return ResourceManager.GetString("UseComplexModeTimeSeries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The valve is a rectangular throttle valve and hundred percent open position and roof are inconsistent..
        /// </summary>
        internal static string ValveHundredPercentOpenPositionMismatch {
            get {
                return ResourceManager.GetString("ValveHundredPercentOpenPositionMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The valve is a throttle valve, and the invert configured at the design provider does not match the one the hydraulic model edit provider.
        /// </summary>
        internal static string ValveInvertMismatch {
            get {
                return ResourceManager.GetString("ValveInvertMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The valve is a throttle valve, but the opening direction is not horizontal..
        /// </summary>
        internal static string ValveOpeningDirectionMismatch {
            get {
                return ResourceManager.GetString("ValveOpeningDirectionMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The valve is a throttle valve, and the roof configured at the design provider does not match the one the hydraulic model edit provider.
        /// </summary>
        internal static string ValveRoofMismatch {
            get {
                return ResourceManager.GetString("ValveRoofMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Valve type.
        /// </summary>
        internal static string ValveType {
            get {
                return ResourceManager.GetString("ValveType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The valve is a throttle valve and zero percent open position and invert are inconsistent..
        /// </summary>
        internal static string ValveZeroPercentOpenPositionMismatch {
            get {
                return ResourceManager.GetString("ValveZeroPercentOpenPositionMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Variable id.
        /// </summary>
        internal static string VariableId {
            get {
                return ResourceManager.GetString("VariableId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Volume percentage timeseries with Id {0}.
        /// </summary>
        internal static string VolumePercentageTimeSeries {
            get {
                return ResourceManager.GetString("VolumePercentageTimeSeries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Volume timeseries with Id {0}.
        /// </summary>
        internal static string VolumeTimeSeries {
            get {
                return ResourceManager.GetString("VolumeTimeSeries", resourceCulture);
            }
        }
    }
}
