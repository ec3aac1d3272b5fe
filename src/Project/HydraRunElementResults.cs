using System.Collections.Concurrent;
using System.Collections.Generic;
using FendaVia.Em2s;

namespace FendaVia.Influx.Hydra.Project
{
	/// <summary>
	/// Represents Hydra results by element.
	/// </summary>
	public class HydraRunElementResults
	{
		/// <summary>
		/// The hydra results.
		/// </summary>
		private readonly ConcurrentDictionary<string, IList<HydraRunElementResult>> results;

		/// <summary>
		/// Initializes a new instance of the <see cref="HydraRunElementResults"/> class.
		/// </summary>
		public HydraRunElementResults()
		{
			results = new ConcurrentDictionary<string, IList<HydraRunElementResult>>();
		}

		/// <summary>
		/// Adds the results.
		/// </summary>
		/// <param name="results">The results to add.</param>
		public void AddResults(IEnumerable<HydraRunElementResult> results)
		{
			ValidationHelper.IsNotNull(results);

			foreach (var result in results)
				AddResult(result);
		}

		/// <summary>
		/// Adds the result.
		/// </summary>
		/// <param name="result">The result.</param>
		public void AddResult(HydraRunElementResult result)
		{
			ValidationHelper.IsNotNull(result);
			ValidationHelper.IsNotNullOrWhiteSpace(result.ElementIdentifier);

			// The check and TryAdd can race, but TryAdd keeps the first list, so the indexer below
			// always returns a single shared list.
			if (!results.ContainsKey(result.ElementIdentifier))
				results.TryAdd(result.ElementIdentifier, new List<HydraRunElementResult>());

			// The per-element List is not thread-safe, so adds from parallel files take its lock.
			var elementResults = results[result.ElementIdentifier];
			lock (elementResults)
				elementResults.Add(result);
		}

		/// <summary>
		/// Gets the results of given element.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		/// <returns>The element results.</returns>
		public IList<HydraRunElementResult> GetResults(string identifier)
		{
			IList<HydraRunElementResult> elementResults;

			// An unknown identifier returns null, not an empty list.
			results.TryGetValue(identifier, out elementResults);

			return elementResults;
		}
	}
}
