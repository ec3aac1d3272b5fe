// Stand-in for the host platform (not the real host): validation of entities and of configuration
// versions (contexts that collect errors and warnings with their messages).
using FendaVia.Em2s.Execution;

namespace FendaVia.Em2s
{
    public enum ObjectValidationErrorType
    {
        /// <summary>The object is invalid.</summary>
        Invalid,

        /// <summary>A problem serious enough to be reported as an error.</summary>
        CriticalWarning,
    }

    public class ObjectValidationError
    {
        public ObjectValidationError(ObjectValidationErrorType type, string message)
        {
            Type = type;
            Message = message;
        }

        public ObjectValidationErrorType Type { get; }

        public string Message { get; }

        public override string ToString() => $"{Type}: {Message}";
    }

    /// <summary>Collects what validating an object finds.</summary>
    public interface IObjectValidationContext
    {
        void AddError(ObjectValidationError error);

        /// <summary>Adds an <see cref="ObjectValidationErrorType.Invalid"/> error.</summary>
        void AddError(string message);

        void AddWarning(string message);
    }

    /// <summary>The validation context of an object of a configuration version.</summary>
    public interface IConfigurationVersionObjectValidationContext : IObjectValidationContext
    {
    }

    /// <summary>An object (not an entity) that validates itself into a context.</summary>
    public interface IContextualValidatableObject
    {
        void Validate(IObjectValidationContext context);
    }

    /// <summary>Collects errors and warnings.</summary>
    public class ObjectValidationContext : IConfigurationVersionObjectValidationContext
    {
        private readonly List<ObjectValidationError> errors = new();
        private readonly List<string> warnings = new();

        public IReadOnlyList<ObjectValidationError> Errors => errors;

        public IReadOnlyList<string> Warnings => warnings;

        public bool HasErrors => errors.Count > 0;

        public void AddError(ObjectValidationError error)
        {
            ArgumentNullException.ThrowIfNull(error);
            errors.Add(error);
        }

        public void AddError(string message) => AddError(new ObjectValidationError(ObjectValidationErrorType.Invalid, message));

        public void AddWarning(string message) => warnings.Add(message);
    }
}

namespace FendaVia.Em2s.Configuration
{
    /// <summary>Validates a configuration version as a whole.</summary>
    public interface IConfigurationVersionValidator
    {
        void Validate(IConfigurationVersionValidationContext context);
    }

    public interface IConfigurationVersionValidationContext
    {
        IEntityStore EntityStore { get; }

        void AddWarning(string message);
    }

    /// <summary>Validates the entity store's configuration, collecting errors and warnings.</summary>
    public class ConfigurationVersionValidationContext : ObjectValidationContext, IConfigurationVersionValidationContext
    {
        public ConfigurationVersionValidationContext(IEntityStore entityStore)
        {
            EntityStore = entityStore ?? throw new ArgumentNullException(nameof(entityStore));
        }

        public IEntityStore EntityStore { get; }
    }
}
