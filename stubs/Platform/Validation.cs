// Stand-in for the host platform (not the real host): validation of entities and of configuration
// versions (contexts that collect errors and warnings with their messages, each message with the
// entity it is about).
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

    /// <summary>How serious a validation message is.</summary>
    public enum ValidationSeverity
    {
        /// <summary>An <see cref="ObjectValidationErrorType.Invalid"/> error.</summary>
        Error,

        /// <summary>A <see cref="ObjectValidationErrorType.CriticalWarning"/> error.</summary>
        CriticalWarning,

        Warning,
    }

    /// <summary>A message of a validation: its severity, the entity it is about (null for the configuration version as a whole) and its text.</summary>
    public sealed record ValidationMessage(ValidationSeverity Severity, EntityBase Entity, string Text)
    {
        public bool IsError => Severity != ValidationSeverity.Warning;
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

    /// <summary>Collects the errors and warnings of one object (<see cref="Entity"/>, when it is an entity).</summary>
    public class ObjectValidationContext : IObjectValidationContext
    {
        private readonly List<ObjectValidationError> errors = new();
        private readonly List<string> warnings = new();
        private readonly List<ValidationMessage> messages = new();

        public ObjectValidationContext(EntityBase entity = null)
        {
            Entity = entity;
        }

        /// <summary>The validated entity, or null.</summary>
        public EntityBase Entity { get; }

        public IReadOnlyList<ObjectValidationError> Errors => errors;

        public IReadOnlyList<string> Warnings => warnings;

        /// <summary>The errors and warnings, in the order they were added.</summary>
        public IReadOnlyList<ValidationMessage> Messages => messages;

        public bool HasErrors => errors.Count > 0;

        public void AddError(ObjectValidationError error)
        {
            ArgumentNullException.ThrowIfNull(error);
            errors.Add(error);
            var severity = error.Type == ObjectValidationErrorType.CriticalWarning ? ValidationSeverity.CriticalWarning : ValidationSeverity.Error;
            messages.Add(new ValidationMessage(severity, Entity, error.Message));
        }

        public void AddError(string message) => AddError(new ObjectValidationError(ObjectValidationErrorType.Invalid, message));

        public void AddWarning(string message)
        {
            warnings.Add(message);
            messages.Add(new ValidationMessage(ValidationSeverity.Warning, Entity, message));
        }
    }

    /// <summary>The validation context of an entity of a configuration version.</summary>
    public class ConfigurationVersionObjectValidationContext : ObjectValidationContext, IConfigurationVersionObjectValidationContext
    {
        public ConfigurationVersionObjectValidationContext(EntityBase entity)
            : base(entity)
        {
        }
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

    /// <summary>
    /// Validates the configuration version held by an entity store: each entity in its own context
    /// (<see cref="Validate(EntityBase)"/>), and the validators' warnings on the version as a whole.
    /// Every message is kept, in order.
    /// </summary>
    public class ConfigurationVersionValidationContext : IConfigurationVersionValidationContext
    {
        private readonly List<ValidationMessage> messages = new();

        public ConfigurationVersionValidationContext(IEntityStore entityStore)
        {
            EntityStore = entityStore ?? throw new ArgumentNullException(nameof(entityStore));
        }

        public IEntityStore EntityStore { get; }

        public IReadOnlyList<ValidationMessage> Messages => messages;

        public IEnumerable<ValidationMessage> Errors => messages.Where(m => m.IsError);

        public IEnumerable<ValidationMessage> Warnings => messages.Where(m => !m.IsError);

        public bool HasErrors => messages.Any(m => m.IsError);

        /// <summary>A warning on the configuration version (no entity).</summary>
        public void AddWarning(string message) => messages.Add(new ValidationMessage(ValidationSeverity.Warning, null, message));

        /// <summary>Validates <paramref name="entity"/> in a context of this version and keeps its messages.</summary>
        public ConfigurationVersionObjectValidationContext Validate(EntityBase entity)
        {
            ArgumentNullException.ThrowIfNull(entity);
            var context = new ConfigurationVersionObjectValidationContext(entity);
            entity.Validate(context);
            messages.AddRange(context.Messages);
            return context;
        }
    }
}
