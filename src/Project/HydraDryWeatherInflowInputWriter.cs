using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Execution;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
/// This is the object responsible to write Hydra dry weather flow inputs to files
/// </summary>
public class HydraDryWeatherInflowInputWriter : IHydraDryWeatherInflowInputWriter
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HydraDryWeatherInflowInputWriter"/>.
    /// </summary>
    /// <param name="inflowWriter">Writer of the dry weather inflow text output.</param>
    public HydraDryWeatherInflowInputWriter(IHydraDryWeatherInflowWriter inflowWriter)
    {
        this.inflowWriter = inflowWriter;
    }

    private readonly IHydraDryWeatherInflowWriter inflowWriter;

    /// <summary>
    /// Gets the <see cref="TraceSource"/> of this class.
    /// </summary>    
    protected TraceSource Trace { get; } = Consts.CreateTraceSource();

    /// <inheritdoc />
    [ExcludeFromCodeCoverage]
    public void WriteInputs(HydraInputWriterContext context)
    {
        ValidationHelper.IsNotNull(context);
        ValidationHelper.IsNotNull(context.ModelExecution);
        ValidationHelper.IsNotNull(context.RunStartInfo);
        
        // The "travail" folder must already exist; the service creates it before this writer runs.
        var fileName = Path.Combine(Path.Combine(context.ModelExecution.RunDirectory, ExecutionConsts.WorkingDirectoryName), Consts.DryWeatherInflowFilename);
        Trace.TraceInformation("Generating dry weather inflow '" + fileName + "'...");

        // Passing false overwrites any file already written for this run.
        using (var stream = new StreamWriter(fileName, false))
        {
            // The run start time decides the day type that the inflow writer puts in the header.
            stream.Write(this.inflowWriter.Write(context.RunStartInfo.StartTime, context.DryWeatherInflows));
        }

        Trace.TraceInformation("Dry weather inflow file generated at '" + fileName + "'");
    }
}
