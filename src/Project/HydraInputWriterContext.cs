using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Hydra.Execution;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Model.Hydraulic.Execution;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
/// Collects all the context object useful to write Hydra inputs.
/// </summary>
public class HydraInputWriterContext
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HydraInputWriterContext"/>.
    /// </summary>
    /// <param name="model">The <see cref="HydraModel"/>.</param>
    /// <param name="runStartInfo">The <see cref="HydraModelRunStartInfo"/>.</param>
    /// <param name="runConfiguration">The <see cref="HydraRunConfiguration"/>.</param>
    /// <param name="modelExecution">The <see cref="HydraModelExecution"/>.</param>
    /// <param name="hotstart">The <see cref="HydraModelExecution"/> that needs to be used as hotstart. Could be null.</param>
    /// <param name="cancellationToken">The <see cref="CancellationToken"/> used to check if the task is cancelled.</param>
    public HydraInputWriterContext(HydraModel model,
        HydraModelRunStartInfo runStartInfo,
        HydraRunConfiguration runConfiguration,
        HydraModelExecution modelExecution,
        HydraModelExecution hotstart,
        CancellationToken cancellationToken = default)
    {
        ValidationHelper.IsNotNull(model);
        // The template folder must be set, because template copying reads its Templating
        // subfolder.
        ValidationHelper.IsNotNullOrWhiteSpace(model.ModelFolder);
        ValidationHelper.IsNotNull(runStartInfo);
        ValidationHelper.IsNotNull(modelExecution);
        // The base data folder comes from the model name and must not be blank, because it is
        // passed to the preparation script.
        var baseFolder = HydraEnvironment.GetModelDirectory(model.Name);
        ValidationHelper.IsNotNullOrWhiteSpace(baseFolder);
        this.Model = model;
        this.InputTemplatePath = model.ModelFolder;
        this.MagesV1Model = model.MagesV1Model;
        this.RunStartInfo = runStartInfo;
        // The run configuration is not checked for null here, even though time control rule
        // conversion reads it.
        this.RunConfiguration = runConfiguration;
        this.ModelExecution = modelExecution;
        // The hotstart may be null when no hotstart execution is used.
        this.Hotstart = hotstart;
        this.BaseDataFolder = baseFolder;
        this.CancellationToken = cancellationToken;
        // All input lists start out empty and never null, so writers can loop over them without
        // null checks; callers fill or replace them before writing.
        this.ControlRules = new List<ControlRuleBase>();
        this.RainBoundaries = new List<HydraulicModelRainBoundariesInput>();
        this.FlowBoundaries = new List<HydraulicModelElementBoundariesInput>();
        this.LevelBoundaries = new List<HydraulicModelElementBoundariesInput>();
        this.SpecificBoundaries = new List<HydraulicModelElementBoundariesInput>();
        this.DryWeatherInflows = new List<HydraDryWeatherInflow>();
        this.StorageTankInitialConditions = new List<HydraulicModelElementBoundariesInput>();
        this.Reroutings = new List<HydraReroutingCondition>();
    }

    /// <summary>
    /// Location of the folder containing the template
    /// </summary>
    public string InputTemplatePath { get; }
    
    /// <summary>
    /// Flag that tells if the model is a Mages V1 one
    /// </summary>
    public bool MagesV1Model { get; }
    
    /// <summary>
    /// Start info of the run
    /// </summary>
    public HydraModelRunStartInfo RunStartInfo { get; }    
    
    /// <summary>
    /// The Hydra run configuration.
    /// </summary>
    public HydraRunConfiguration RunConfiguration { get; }

    /// <summary>
    /// The hydraulic model configuration. 
    /// </summary>
    public HydraModel Model { get; set; }
    
    /// <summary>
    /// The entity of execution.
    /// </summary>
    public HydraModelExecution ModelExecution { get;  }

    /// <summary>
    /// The hydraulic model hotstart, if any.
    /// </summary>
    public HydraModelExecution Hotstart { get; }
    
    /// <summary>
    /// The base folder containing shared information.
    /// </summary>
    public string BaseDataFolder { get; }
    
    /// <summary>
    /// The cancellation token linked to the current execution.
    /// </summary>
    public CancellationToken CancellationToken { get; }
    
    /// <summary>
    /// Gets the <see cref="IList{T}"/> of <see cref="ControlRuleBase"/>.
    /// </summary>
    public IList<ControlRuleBase> ControlRules { get; }
    
    /// <summary>
    /// Gets or sets the <see cref="IList{T}"/> of <see cref="HydraulicModelRainBoundariesInput"/>.
    /// </summary>
    public IList<HydraulicModelRainBoundariesInput> RainBoundaries { get; set; }
    
    /// <summary>
    /// Gets or sets the <see cref="IList{T}"/> of 
    /// <see cref="HydraulicModelElementBoundariesInput"/>.
    /// </summary>
    public IList<HydraulicModelElementBoundariesInput> FlowBoundaries { get; set;}
    
    /// <summary>
    /// Gets or sets the <see cref="IList{T}"/> of 
    /// <see cref="HydraulicModelElementBoundariesInput"/>.
    /// </summary>
    public IList<HydraulicModelElementBoundariesInput> LevelBoundaries { get; set;}
    
    /// <summary>
    /// Gets or sets the <see cref="IList{T}"/> of 
    /// <see cref="HydraulicModelElementBoundariesInput"/>.
    /// </summary>
    public IList<HydraulicModelElementBoundariesInput> SpecificBoundaries { get; set;}
    
    /// <summary>
    /// Tabella di input per la definizione degli apporti da tempo secco.
    /// </summary>
    /// <value>The value of this property can't be null.</value>
    public IList<HydraDryWeatherInflow> DryWeatherInflows { get; set; }

    /// <summary>
    /// Flag that tells if at least one value of the <see cref="LevelBoundaries"/>s level boundary is variable.
    /// </summary>
    public bool? HasAtLeastOneVariableLevelBoundaryConditionValue { get; set; }
    
    /// <summary>
    /// Gets or sets the <see cref="IList{T}"/> of <see cref="HydraulicModelElementBoundariesInput"/>.
    /// </summary>
    public IList<HydraulicModelElementBoundariesInput> StorageTankInitialConditions { get; set; }
    
    /// <summary>
    /// Gets or sets the <see cref="IList{T}"/> of <see cref="HydraReroutingCondition"/>.
    /// </summary>
    public IList<HydraReroutingCondition> Reroutings { get; set; }
}
