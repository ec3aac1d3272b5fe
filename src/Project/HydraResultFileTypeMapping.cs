/*
 * Maps each file extension to a set of HydraType values: registering merges types into any set
 * already stored for that extension, and IsTypeMatchingFile answers membership, throwing for an
 * unregistered extension.
 */
using System;
using System.Collections.Generic;
using FendaVia.Em2s;

namespace FendaVia.Influx.Hydra.Project
{
	/// <summary>
	/// Hold information about HYDRA result file type.
	/// </summary>
	internal class HydraResultFileTypeMapping : IHydraResultFileTypeMapping
	{
		/// <summary>
		/// The mapping.
		/// </summary>
		private readonly IDictionary<string, HashSet<HydraType>> mapping = new Dictionary<string, HashSet<HydraType>>();

		/// <inheritdoc />
		public void RegisterTypesForFileExtension(string fileExtension, IEnumerable<HydraType> types)
		{
			ValidationHelper.IsNotEmpty(fileExtension, nameof(fileExtension));
			ValidationHelper.IsNotNull(types, nameof(types));

			HashSet<HydraType> fileTypes = null;

			// For a known extension fileTypes is the stored set itself, so the adds below update
			// it in place; otherwise a fresh set is added to the map afterwards.
			if (!mapping.TryGetValue(fileExtension, out fileTypes))
				fileTypes = new HashSet<HydraType>();

			types.ForEach(t => fileTypes.Add(t));

			if (IsFileExtensionRegistered(fileExtension))
				fileTypes = mapping[fileExtension];
			else
				mapping.Add(fileExtension, fileTypes);
		}

		/// <inheritdoc />
		public bool IsFileExtensionRegistered(string fileExtension)
		{
			// Extensions match exactly and case-sensitively, since the dictionary uses the default
			// string comparer.
			return mapping.ContainsKey(fileExtension);
		}

		/// <inheritdoc />
		public bool IsTypeMatchingFile(HydraType type, string fileExtension)
		{
			if (!IsFileExtensionRegistered(fileExtension))
				throw new ArgumentException("File extension '" + fileExtension + "' is not registered in HYDRA file/type mapping");

			return mapping[fileExtension].Contains(type);
		}
	}
}
