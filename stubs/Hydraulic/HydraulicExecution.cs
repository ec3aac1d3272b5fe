// Stand-in for the host platform (not the real host): what the generic hydraulic layer hands to a
// model type for a run (start info, boundary and rain inputs), the execution it gets back, and the
// result queries and results.
using System.Xml.Linq;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Model.Hydraulic.Execution
{
    /// <summary>
    /// The time frame of a run (UTC): it starts <see cref="Hindcast"/> before the time of forecast
    /// and ends <see cref="Forecast"/> after it.
    /// </summary>
    public class HydraulicModelRunStartInfo
    {
        public DateTime TimeOfForecast { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public TimeSpan Hindcast { get; set; }

        public TimeSpan Forecast { get; set; }

        /// <summary>Gets or sets the step the inputs are read with.</summary>
        public TimeSpan InputTimeStep { get; set; }
    }

    /// <summary>
    /// The values a boundary condition (or an initial condition) sets on one element of the
    /// model, with free data the model type attaches to it.
    /// </summary>
    public class HydraulicModelElementBoundariesInput
    {
        public HydraulicModelElementBoundariesInput(string modelElementId, Guid configurationId, IEnumerable<DataSample<double>> values)
        {
            if (string.IsNullOrWhiteSpace(modelElementId))
                throw new ArgumentException("The model element id is required.", nameof(modelElementId));

            ModelElementId = modelElementId;
            ConfigurationId = configurationId;
            Values = (values ?? Enumerable.Empty<DataSample<double>>()).Where(v => v != null).ToList();
            Data = new Dictionary<string, string>();
        }

        /// <summary>Gets the id of the element in the model structure.</summary>
        public string ModelElementId { get; }

        /// <summary>Gets the id of the configuration entity the input comes from.</summary>
        public Guid ConfigurationId { get; }

        public IList<DataSample<double>> Values { get; }

        public IDictionary<string, string> Data { get; }
    }

    /// <summary>
    /// A rain input of a run. Derived classes give the raw samples; <see cref="GetRainValues{TValue}"/>
    /// resamples them to the rain step.
    /// </summary>
    public abstract class HydraulicModelRainBoundariesInput
    {
        /// <summary>
        /// One value per step time start, start + step, ... up to end. The value of the step ending
        /// at t is the mean of the valid samples of (t - step, t] (cell by cell for grids; the
        /// latest sample for other kinds of values). A step without samples that lies within the
        /// period of a coarser sample (between a sample at or before t - step and one after t)
        /// takes the value of the sample ending that period; otherwise the step is missing.
        /// </summary>
        public IEnumerable<TimeValue<TValue>> GetRainValues<TValue>(DateTime start, DateTime end, TimeSpan step)
        {
            if (step <= TimeSpan.Zero)
                throw new ArgumentOutOfRangeException(nameof(step), step, "The rain step must be positive.");
            if (end < start)
                throw new ArgumentException("The end of the rain period is before its start.", nameof(end));

            var samples = (GetRawSamples<TValue>() ?? Array.Empty<DataSample<TValue>>())
                .Where(s => s != null && s.IsValidAndNotMissing())
                .OrderBy(s => s.Time)
                .ToArray();

            var result = new List<TimeValue<TValue>>();
            for (var time = start; time <= end; time = time.Add(step))
            {
                var stepStart = time - step;
                var inStep = samples.Where(s => s.Time > stepStart && s.Time <= time).ToArray();
                if (inStep.Length > 0)
                {
                    result.Add(TimeValue<TValue>.Create(time, Aggregate(inStep)));
                    continue;
                }

                var hasEarlier = samples.Any(s => s.Time <= stepStart);
                var next = samples.FirstOrDefault(s => s.Time > time);
                result.Add(hasEarlier && next != null
                    ? TimeValue<TValue>.Create(time, next.Value)
                    : TimeValue<TValue>.CreateMissing(time));
            }

            return result;
        }

        /// <summary>Gets the raw samples of the input whose values are of type <typeparamref name="TValue"/>.</summary>
        protected abstract DataSample<TValue>[] GetRawSamples<TValue>();

        private static TValue Aggregate<TValue>(IReadOnlyList<DataSample<TValue>> samples)
        {
            if (samples.Count == 1)
                return samples[0].Value;

            if (samples is IReadOnlyList<DataSample<double>> numbers)
                return (TValue)(object)numbers.Average(s => s.Value);

            if (samples is IReadOnlyList<DataSample<SpatialField>> fields)
            {
                var mean = AverageFields(fields.Select(s => s.Value).Where(f => f != null).ToArray());
                return mean != null ? (TValue)(object)mean : samples[^1].Value;
            }

            return samples[^1].Value;
        }

        /// <summary>Cell by cell mean of grids of the same size (null cells are left out); null when sizes differ.</summary>
        private static SpatialField AverageFields(IReadOnlyList<SpatialField> fields)
        {
            if (fields.Count == 0)
                return null;

            var xLength = fields[0].XLength;
            var yLength = fields[0].YLength;
            if (fields.Any(f => f.XLength != xLength || f.YLength != yLength))
                return null;

            var mean = new SpatialField(xLength, yLength);
            for (var x = 0; x < xLength; x++)
            {
                for (var y = 0; y < yLength; y++)
                {
                    var values = fields.Select(f => f[x, y]).Where(v => v.HasValue).Select(v => v.Value).ToArray();
                    mean[x, y] = values.Length == 0 ? null : values.Average();
                }
            }

            return mean;
        }
    }

    /// <summary>
    /// The rain of one catchment of the model (the host builds one per catchment of the run
    /// configuration's rain boundary configurations).
    /// </summary>
    public class HydraulicModelStandardRainBoundariesInput : HydraulicModelRainBoundariesInput
    {
        private readonly DataSample<double>[] samples;

        public HydraulicModelStandardRainBoundariesInput(string modelElementId, Guid configurationId, IEnumerable<DataSample<double>> samples)
        {
            if (string.IsNullOrWhiteSpace(modelElementId))
                throw new ArgumentException("The model element id is required.", nameof(modelElementId));

            ModelElementId = modelElementId;
            ConfigurationId = configurationId;
            this.samples = (samples ?? Enumerable.Empty<DataSample<double>>()).Where(s => s != null).ToArray();
        }

        /// <summary>Gets the id of the catchment in the model structure.</summary>
        public string ModelElementId { get; }

        /// <summary>Gets the id of the rain boundary configuration the input comes from.</summary>
        public Guid ConfigurationId { get; }

        protected override DataSample<TValue>[] GetRawSamples<TValue>()
        {
            return samples.OfType<DataSample<TValue>>().ToArray();
        }
    }

    /// <summary>
    /// A run of a model: where it runs and for which time frame. Each model type derives its own.
    /// </summary>
    public abstract class HydraulicModelExecution<TModel>
        where TModel : HydraulicModel
    {
        protected HydraulicModelExecution(string directoryName)
        {
            if (string.IsNullOrWhiteSpace(directoryName))
                throw new ArgumentException("The directory name is required.", nameof(directoryName));

            ExecutionDirectoryName = directoryName;
        }

        /// <summary>Gets the name of the model type's directory (e.g. "Hydra").</summary>
        public string ExecutionDirectoryName { get; }

        public TModel Model { get; set; }

        /// <summary>Gets or sets the number of the run, unique per model.</summary>
        public string RunNumber { get; set; }

        /// <summary>Gets or sets the time of forecast of the run (UTC).</summary>
        public DateTime ForecastTime { get; set; }

        public TimeSpan Hindcast { get; set; }

        public TimeSpan Forecast { get; set; }

        /// <summary>
        /// Gets the directory of the run: by default &lt;data directory&gt;/&lt;ExecutionDirectoryName&gt;/&lt;model name&gt;/&lt;RunNumber&gt;.
        /// </summary>
        public virtual string RunDirectory => Path.Combine(InfluxEnvironment.DataDirectory, ExecutionDirectoryName, Model?.Name ?? string.Empty, RunNumber ?? string.Empty);

        /// <summary>Writes what the model type keeps about the run, besides the base information.</summary>
        public virtual void SerializeExtraInformation(XElement element)
        {
            ArgumentNullException.ThrowIfNull(element);
        }

        /// <summary>Reads back what <see cref="SerializeExtraInformation"/> wrote.</summary>
        public virtual void DeserializeExtraInformation(XElement element)
        {
            ArgumentNullException.ThrowIfNull(element);
        }
    }

    /// <summary>The kinds of results a query reads.</summary>
    public enum HydraulicModelResultType
    {
        Flow,
        Level,
        Velocity,
        Pressure,
        PressureObs,
        EflowVqObs,
    }

    /// <summary>One kind of result read for a set of nodes and links.</summary>
    public class HydraulicReadResultQueryElement
    {
        public HydraulicReadResultQueryElement(HydraulicModelResultType type, IEnumerable<Node> nodes, IEnumerable<Link> links)
        {
            Type = type;
            Nodes = (nodes ?? Enumerable.Empty<Node>()).Where(n => n != null).ToList();
            Links = (links ?? Enumerable.Empty<Link>()).Where(l => l != null).ToList();
        }

        public HydraulicModelResultType Type { get; }

        public IReadOnlyList<Node> Nodes { get; }

        public IReadOnlyList<Link> Links { get; }
    }

    /// <summary>
    /// Which results to read from a run, over [StartTime, EndTime] (UTC).
    /// </summary>
    public class HydraulicReadResultQuery
    {
        public HydraulicReadResultQuery(HydraulicModel model, DateTime timeOfForecast, DateTime startTime, DateTime endTime,
            IEnumerable<HydraulicReadResultQueryElement> elements)
        {
            if (endTime < startTime)
                throw new ArgumentException("The end of the query is before its start.", nameof(endTime));

            Model = model ?? throw new ArgumentNullException(nameof(model));
            TimeOfForecast = timeOfForecast;
            StartTime = startTime;
            EndTime = endTime;
            Elements = (elements ?? Enumerable.Empty<HydraulicReadResultQueryElement>()).Where(e => e != null).ToList();
        }

        public HydraulicModel Model { get; }

        /// <summary>Gets the time of forecast of the run (result times are counted from it).</summary>
        public DateTime TimeOfForecast { get; }

        public DateTime StartTime { get; }

        public DateTime EndTime { get; }

        public IReadOnlyList<HydraulicReadResultQueryElement> Elements { get; }
    }

    /// <summary>The values of one kind of result for one element of the model.</summary>
    public class HydraulicModelElementResults
    {
        public HydraulicModelElementResults(string modelElementId, HydraulicModelResultType type)
        {
            if (string.IsNullOrWhiteSpace(modelElementId))
                throw new ArgumentException("The model element id is required.", nameof(modelElementId));

            ModelElementId = modelElementId;
            Type = type;
        }

        public string ModelElementId { get; }

        public HydraulicModelResultType Type { get; }

        public List<TimeValue<double>> Values { get; } = new List<TimeValue<double>>();
    }
}
