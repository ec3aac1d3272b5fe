using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using FendaVia.Em2s;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Model.Hydraulic.Execution;

namespace FendaVia.Influx.Hydra.Project
{
    /// <summary>
    /// <see cref="HydraResultReaderService"/>.
    /// </summary>
    public class HydraResultReaderService : IHydraResultReaderService
	{
		/// <summary>
		/// The hydra regular expression for gd w13 content
		/// </summary>
		private static readonly Regex HydraNameRegex = new Regex("^[a-zA-Z0-9\\-_%.]+$", RegexOptions.Compiled);

		/// <summary>
		/// Normalization service.
		/// </summary>
		private readonly IHydraNormalizationService normalizationService;

		/// <summary>
		/// Result file type mapping.
		/// </summary>
		private readonly IHydraResultFileTypeMapping resultMapping;

		/// <summary>
		/// Initializes a new instance of the <see cref="HydraResultReaderService" /> class.
		/// </summary>
		/// <param name="normalizationService">The normalization service.</param>
		public HydraResultReaderService(IHydraNormalizationService normalizationService)
		{
			ValidationHelper.IsNotNull(normalizationService);

			this.normalizationService = normalizationService;

			resultMapping = InitializeResultMapping();
		}

		/// <inheritdoc />
		public HydraRunElementResults Read(string outputFolder, HydraulicReadResultQuery query, bool useShortFormat)
		{

			ValidationHelper.IsNotNullOrWhiteSpace(outputFolder);
			ValidationHelper.IsNotNull(query);

			if (!Directory.Exists(outputFolder))
				throw new DirectoryNotFoundException("Output folder " + outputFolder + " does not exists.");

			var results = new HydraRunElementResults();

			// Files are processed concurrently and all write into the one shared results object,
			// which is why it holds a concurrent dictionary.
			Parallel.ForEach(

				source: Directory.GetFiles(outputFolder).Where(f => resultMapping.IsFileExtensionRegistered(GetNormalizedFileExtension(f))),
				body: resultFile => ProcessW1XFile(ref results, resultFile, query, useShortFormat));

			return results;
		}

		/// <summary>
		/// Gets the model from filename.
		/// Result file should be named like Result_MODEL.extension
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		internal string GetSubModel(string filename)
		{
			ValidationHelper.IsNotNullOrWhiteSpace(filename);

			// The sub-model is the text after the last underscore of the file name, e.g.
			// "Result_NORTH.w14" gives "NORTH".
			var splittedFileName = Path.GetFileNameWithoutExtension(filename).Split('_');

			if (splittedFileName.Length < 2)
				throw new InvalidOperationException("Invalid file name " + filename);

			return normalizationService.NormalizeIdentifier(splittedFileName.Last());
		}

		/// <summary>
		/// Process a w13, w14, w15 Gem file.
		/// </summary>
		/// <param name="results">Hydra run node results.</param>
		/// <param name="filename">The filename.</param>
		/// <param name="query">The query.</param>
		/// <param name="useShortFormat">if set to <c>true</c> [use short format].</param>
		internal void ProcessW1XFile(
			ref HydraRunElementResults results,
			string filename,
			HydraulicReadResultQuery query,
			bool useShortFormat)
		{
			var subModelName = GetSubModel(filename);

			// The whole file is loaded into memory before parsing, so very large result files cost
			// their full size in RAM.
			using (var memoryStream = new MemoryStream(File.ReadAllBytes(filename)))
			{
				var reader = new BinaryReader(memoryStream, Encoding.Default);

				// Read header
				var timeStepCount = reader.ReadInt32();
				var nodeCount = reader.ReadInt32();
				var linkCount = reader.ReadInt32();

				// Every time step holds one record for each node and each link, so this sum sets
				// the record count per step.
				var totalElementCount = nodeCount + linkCount;

				// Skip the rest
				if (useShortFormat)
				{
					// Read last computation time (only short format)
					reader.ReadInt32();
				}
				else
				{
					// The long-format header has 20 more bytes after the three counts; the short
					// format has one 4-byte field instead.
					reader.ReadBytes(20);
				}

				var fileExtension = GetNormalizedFileExtension(filename);

				// Filter queried elements according to model name.
				var queriedElements = GetQueriedElementsAccordingToSubModelAndFileExtensionTypes(
					query,
					subModelName,
					fileExtension);

				// Get ids in result file
				var queriedResultElementIds = GetQueriedResultIds(
					reader,
					totalElementCount,
					subModelName,
					queriedElements,
					useShortFormat);

				// Read results
				var currentTimeStepResult = ReadTimeStep(
					query,
					queriedResultElementIds,
					reader,
					timeStepCount,
					totalElementCount,
					useShortFormat);

				// ReadTimeStep is a lazy iterator, so the file is actually read here, while the
				// stream is still open; moving this line out of the using block would read a
				// disposed stream.
				results.AddResults(currentTimeStepResult);
			}
		}

		/// <summary>
		/// Reads one time step.
		/// </summary>
		/// <param name="query">The query.</param>
		/// <param name="resultIds">The queried result ids.</param>
		/// <param name="reader">The binary reader's position at the start of a result time step.</param>
		/// <param name="stepCount">The step count.</param>
		/// <param name="totalElementsCount">The total elements count.</param>
		/// <param name="useShortFormat">if set to <c>true</c> [use short format].</param>
		/// <returns>time step</returns>
		private IEnumerable<HydraRunElementResult> ReadTimeStep(
			HydraulicReadResultQuery query,
			Dictionary<int, string> resultIds,
			BinaryReader reader,
			int stepCount,
			int totalElementsCount,
			bool useShortFormat)
		{
			for (var step = 0; step < stepCount; step++)
			{
				var timeInHours = reader.ReadSingle();
				var time = query.TimeOfForecast.AddHours(timeInHours).TruncateMillisecond();

				// Reading stops at the first step after the query window; a step before StartTime
				// is read but gives no results.
				if (time > query.EndTime)
					break;

				// Skip unknown chars
				if (useShortFormat)
				{
					// Per-step padding after the time value is 12 bytes in short format and 28
					// bytes in long format; these sizes must match the header format.
					reader.ReadBytes(12);
				}
				else
				{
					reader.ReadBytes(28);
				}

				for (var element = 0; element < totalElementsCount; element++)
				{
					var q = reader.ReadSingle();
					var y = reader.ReadSingle();
					var c1 = reader.ReadSingle();
					var c2 = reader.ReadSingle();

					// Skip extended values
					if (!useShortFormat)
					{
						// Long format stores eight floats per element; only the first four are
						// kept.
						reader.ReadSingle();
						reader.ReadSingle();
						reader.ReadSingle();
						reader.ReadSingle();
					}

					// Every element index has an entry, with an empty string for elements not
					// queried, so this lookup never misses for an index below the element count.
					var resultId = resultIds[element];

					if (!string.IsNullOrEmpty(resultId) && time >= query.StartTime)
						yield return new HydraRunElementResult(resultId, time, q, y, c1, c2);
				}
			}
		}

		/// <summary>
		/// Gets the queried result ids in the result file which matches elements we want to read
		/// </summary>
		/// <param name="reader">The binary reader positioned on the first result element id</param>
		/// <param name="totalElementsCount">The total elements count.</param>
		/// <param name="subModelName">The model name.</param>
		/// <param name="elements">The elements.</param>
		/// <param name="useShortFormat">if set to <c>true</c> [use short format].</param>
		/// <returns></returns>
		/// <exception cref="System.InvalidOperationException">
		/// Element name extended property is missing for network element :  + element.Id
		/// or
		/// Something went wrong while reading result file.
		/// </exception>
		private Dictionary<int, string> GetQueriedResultIds(BinaryReader reader, int totalElementsCount, string subModelName, IEnumerable<NetworkElement> elements, bool useShortFormat)
		{
			var results = new Dictionary<int, string>();

			// Loop over queried elements to build a dictionary with element result id in the results file and element id in the model
			IDictionary<string, string> resultIds = new Dictionary<string, string>();

			// When two elements give the same result id, the first element wins and later ones are
			// ignored.
			foreach (var element in elements)
			{
				var name = element.GetName();

				if (name == null)
					throw new InvalidOperationException("Element name extended property is missing for network element : " + element.Id);

				var normalizedName = normalizationService.NormalizeIdentifier(name);
				var resultId = GetResultId(subModelName, normalizedName);

				if (!resultIds.ContainsKey(resultId))
					resultIds.Add(resultId, element.Id);
			}

			// Loop over all elements in the file
			for (var i = 0; i < totalElementsCount; i++)
			{
				// Read single element result id
				var resultId = Encoding.Default.GetString(reader.ReadBytes(useShortFormat ? 16 : 24)).Trim();

				if (!useShortFormat)
				{
					// Skip wall and lane size
					reader.ReadInt32();
					reader.ReadInt32();
				}

				if (resultId == null)
					throw new InvalidOperationException("Something went wrong while reading result file.");

				// Normalize result id
				resultId = normalizationService.NormalizeIdentifier(resultId);
				// An empty id marks a file element that was not queried, and ReadTimeStep skips
				// it.
				var id = string.Empty;

				// Valid chars check
				if (HydraNameRegex.IsMatch(resultId))
				{
					// Add result id only if id is from queried elements.
					var currentId = GetResultId(subModelName, resultId);

					// The file id is prefixed with the sub-model in the same way as the queried
					// names, so both sides compare in "SUBMODEL_name" form.
					if (resultIds.Keys.Contains(currentId))
						id = resultIds[currentId];
				}

				results.Add(key: i, value: id);
			}

			return results;
		}

		/// <summary>
		/// Gets the queried elements according to submodel name, result file type and query elements types.
		/// </summary>
		/// <param name="query">The query.</param>
		/// <param name="subModelName">Name of the model.</param>
		/// <param name="fileExtension">Result file extension.</param>
		/// <returns></returns>
		private IEnumerable<NetworkElement> GetQueriedElementsAccordingToSubModelAndFileExtensionTypes(
			HydraulicReadResultQuery query,
			string subModelName,
			string fileExtension)
		{
			var elements = new List<NetworkElement>();

			// Nodes are added before links; the order does not affect matching, which is done by
			// id.
			elements.AddRange(query.Elements.SelectMany(e => e.Nodes));
			elements.AddRange(query.Elements.SelectMany(e => e.Links));

			// Keep only elements which match sub model and hydra typed
			return elements.Where(
				e =>
					e.GetSubModel() == subModelName
					&& e.GetHydraType().HasValue
					&& resultMapping.IsTypeMatchingFile(e.GetHydraType().Value, fileExtension));
		}


		/// <summary>
		/// Gets the result id.
		/// </summary>
		/// <param name="subModelName">Name of the sub model.</param>
		/// <param name="elementName">Name of the element.</param>
		/// <returns></returns>
		private string GetResultId(string subModelName, string elementName)
		{
			// For example, sub-model "NORTH" and element "P12" give "NORTH_P12".
			return $"{subModelName}_{elementName}";
		}

		/// <summary>
		/// Gets the normalized file extension.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <returns></returns>
		private string GetNormalizedFileExtension(string fileName)
		{
			ValidationHelper.IsNotNull(fileName);

			return Path.GetExtension(fileName).ToLower();
		}

		/// <summary>
		/// Registers all result file types matching file extensions.
		/// </summary>
		/// <returns>File type mapping.</returns>
		private IHydraResultFileTypeMapping InitializeResultMapping()
		{
			// result types for 14 file
			var result14Types = new[]
									{
										HydraType.CLBO,
										HydraType.CLQT,
										HydraType.CLZT,
										HydraType.CI,
										HydraType.DE,
										HydraType.DL,
										HydraType.HY,
										HydraType.MRKP,
										HydraType.OV,
										HydraType.PF,
										HydraType.PO,
										HydraType.QD,
										HydraType.QMK,
										HydraType.QMP,
										HydraType.QMS,
										HydraType.QMTR,
										HydraType.QMV,
										HydraType.RACC,
										HydraType.RG,
										HydraType.RGB,
										HydraType.VA
									};

			// Initialize type/extension mapping
			var resultMapping = new HydraResultFileTypeMapping();

			// Each extension maps to its own set of types, so an element is read only from the
			// file kind that carries its type.
			resultMapping.RegisterTypesForFileExtension(".w13", new[] { HydraType.CLAV });
			resultMapping.RegisterTypesForFileExtension(".w14", result14Types);
			resultMapping.RegisterTypesForFileExtension(".w15", new[] { HydraType.NOD });

			return resultMapping;
		}
    }
}
