// Stand-in for the host platform (not the real host): the network elements of a hydraulic model
// (nodes, links, catchments), their extended properties and the model structure that holds them.
using System.Globalization;
using System.Runtime.Serialization;
using FendaVia.Influx.Spatial;

namespace FendaVia.Influx.Model.Hydraulic
{
    /// <summary>
    /// Free key/value properties a model type attaches to its network elements. Keys are case
    /// sensitive; adding a key that exists replaces its value.
    /// </summary>
    [DataContract(Namespace = HydraulicContract.Namespace)]
    public class ExtendedPropertyCollection : IEnumerable<KeyValuePair<string, string>>
    {
        [DataMember(Name = "Properties")]
        private Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.Ordinal);

        private Dictionary<string, string> Values => values ??= new Dictionary<string, string>(StringComparer.Ordinal);

        /// <summary>Gets the value of a key, or null when the key is absent.</summary>
        public string Get(string key)
        {
            ArgumentNullException.ThrowIfNull(key);
            return Values.TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>Gets the value of a key as a number, or null when the key is absent or empty.</summary>
        /// <exception cref="FormatException">The value is not a number.</exception>
        public double? GetDouble(string key)
        {
            var value = Get(key);
            if (string.IsNullOrWhiteSpace(value))
                return null;

            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>Sets the value of a key.</summary>
        public void Add(string key, string value)
        {
            ArgumentNullException.ThrowIfNull(key);
            Values[key] = value;
        }

        /// <summary>Sets the value of a key to a number (stored so that it reads back exactly).</summary>
        public void AddDouble(string key, double value)
        {
            Add(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => Values.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// An element of the network of a hydraulic model, known by its id within the model.
    /// </summary>
    [DataContract(Namespace = HydraulicContract.Namespace)]
    [KnownType(typeof(Node))]
    [KnownType(typeof(Link))]
    [KnownType(typeof(Catchment))]
    public class NetworkElement
    {
        private ExtendedPropertyCollection extendedProperties = new ExtendedPropertyCollection();

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public ExtendedPropertyCollection ExtendedProperties
        {
            get => extendedProperties ??= new ExtendedPropertyCollection();
            set => extendedProperties = value;
        }

        public override string ToString() => $"{GetType().Name} {Id}";
    }

    public enum NodeType
    {
        Unknown = 0,
        Junction,
        Storage,
        NodeObservation,
    }

    public enum LinkType
    {
        Unknown = 0,
        Pipe,
        Conduit,
        Pump,
        Valve,
        Weir,
    }

    [DataContract(Namespace = HydraulicContract.Namespace)]
    public class Node : NetworkElement
    {
        [DataMember]
        public NodeType Type { get; set; }

        [DataMember]
        public double GroundElevation { get; set; }

        /// <summary>Gets or sets the WGS84 position.</summary>
        [DataMember]
        public Location Location { get; set; }
    }

    [DataContract(Namespace = HydraulicContract.Namespace)]
    public class Link : NetworkElement
    {
        [DataMember]
        public LinkType Type { get; set; }

        /// <summary>Gets whether the link is an equipment (pump, valve or weir) rather than a pipe.</summary>
        public bool IsEquipment => Type is LinkType.Pump or LinkType.Valve or LinkType.Weir;

        [DataMember]
        public string UpstreamNodeId { get; set; }

        [DataMember]
        public string DownstreamNodeId { get; set; }

        /// <summary>Gets or sets the upstream node (set when the structure is built).</summary>
        public Node UpstreamNode { get; set; }

        /// <summary>Gets or sets the downstream node (set when the structure is built).</summary>
        public Node DownstreamNode { get; set; }

        [DataMember]
        public double Length { get; set; }

        [DataMember]
        public double UpstreamInvert { get; set; }

        [DataMember]
        public double DownstreamInvert { get; set; }

        [DataMember]
        public double UpstreamRoof { get; set; }

        [DataMember]
        public double DownstreamRoof { get; set; }

        [DataMember]
        public double Volume { get; set; }
    }

    [DataContract(Namespace = HydraulicContract.Namespace)]
    public class Catchment : NetworkElement
    {
        /// <summary>Gets or sets the WGS84 position.</summary>
        [DataMember]
        public Location Location { get; set; }
    }

    /// <summary>
    /// The network of a hydraulic model: its nodes, links and catchments, found by id.
    /// </summary>
    [DataContract(Namespace = HydraulicContract.Namespace)]
    public class HydraulicModelStructure
    {
        [DataMember(Name = "Nodes")]
        private Node[] nodes = Array.Empty<Node>();

        [DataMember(Name = "Links")]
        private Link[] links = Array.Empty<Link>();

        [DataMember(Name = "Catchments")]
        private Catchment[] catchments = Array.Empty<Catchment>();

        private ILookup<string, Node> nodesById;
        private ILookup<string, Link> linksById;
        private ILookup<string, Catchment> catchmentsById;

        public IReadOnlyList<Node> Nodes => nodes ?? Array.Empty<Node>();

        public IReadOnlyList<Link> Links => links ?? Array.Empty<Link>();

        public IReadOnlyList<Catchment> Catchments => catchments ?? Array.Empty<Catchment>();

        /// <summary>Sets the network (null items are left out).</summary>
        public void SetModel(Node[] nodes, Link[] links, Catchment[] catchments)
        {
            this.nodes = (nodes ?? Array.Empty<Node>()).Where(n => n != null).ToArray();
            this.links = (links ?? Array.Empty<Link>()).Where(l => l != null).ToArray();
            this.catchments = (catchments ?? Array.Empty<Catchment>()).Where(c => c != null).ToArray();
            nodesById = null;
            linksById = null;
            catchmentsById = null;
        }

        public bool ContainsNode(string nodeId) => nodeId != null && NodesById.Contains(nodeId);

        /// <summary>Gets the nodes of the given ids, in the order of the ids; unknown ids give nothing.</summary>
        public IEnumerable<Node> GetNodes(params string[] nodeIds) => Find(NodesById, nodeIds);

        /// <summary>Gets the links of the given ids, in the order of the ids; unknown ids give nothing.</summary>
        public IEnumerable<Link> GetLinks(params string[] linkIds) => Find(LinksById, linkIds);

        /// <summary>Gets the catchments of the given ids, in the order of the ids; unknown ids give nothing.</summary>
        public IEnumerable<Catchment> GetCatchments(params string[] catchmentIds) => Find(CatchmentsById, catchmentIds);

        private ILookup<string, Node> NodesById => nodesById ??= Nodes.Where(n => n.Id != null).ToLookup(n => n.Id, StringComparer.Ordinal);

        private ILookup<string, Link> LinksById => linksById ??= Links.Where(l => l.Id != null).ToLookup(l => l.Id, StringComparer.Ordinal);

        private ILookup<string, Catchment> CatchmentsById => catchmentsById ??= Catchments.Where(c => c.Id != null).ToLookup(c => c.Id, StringComparer.Ordinal);

        private static IEnumerable<T> Find<T>(ILookup<string, T> elements, string[] ids)
        {
            if (ids == null)
                return Enumerable.Empty<T>();

            return ids.Where(id => id != null).SelectMany(id => elements[id]).ToList();
        }

        /// <summary>The end nodes are not serialized: they are found again from their ids.</summary>
        private void ConnectLinks()
        {
            foreach (var link in Links)
            {
                if (link.UpstreamNode == null && link.UpstreamNodeId != null)
                    link.UpstreamNode = NodesById[link.UpstreamNodeId].FirstOrDefault();
                if (link.DownstreamNode == null && link.DownstreamNodeId != null)
                    link.DownstreamNode = NodesById[link.DownstreamNodeId].FirstOrDefault();
            }
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            nodesById = null;
            linksById = null;
            catchmentsById = null;
            ConnectLinks();
        }
    }

    internal static class HydraulicContract
    {
        public const string Namespace = "http://schemas.fendavia.com/influx/model/hydraulic/1.0.0";
    }
}
