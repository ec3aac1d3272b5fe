// Stand-in for the host platform (not the real host): the control-rule entities of a hydraulic
// model (rules on pumps and valves, their hindcast/forecast forcing rules, rule groups).
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;

namespace FendaVia.Influx.Model.Hydraulic
{
    /// <summary>
    /// A control rule of a model equipment: the forcing rule that drives it before the time of
    /// forecast (<see cref="HindcastForcingRule"/>) and the one after (<see cref="ForecastForcingRule"/>).
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public abstract class ModelControlRuleBase : HydraulicModelElement
    {
        /// <summary>Gets or sets the forcing rule used before the time of forecast.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public ModelForcingRuleBase HindcastForcingRule { get; set; }

        /// <summary>Gets or sets the forcing rule used from the time of forecast on.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public ModelForcingRuleBase ForecastForcingRule { get; set; }

        /// <summary>Gets the forcing rule in force at <paramref name="time"/>.</summary>
        public ModelForcingRuleBase GetForcingRule(DateTime time, DateTime timeOfForecast) =>
            time < timeOfForecast ? HindcastForcingRule : ForecastForcingRule;

        protected override void OnValidate(IObjectValidationContext context)
        {
            base.OnValidate(context);

            if (HindcastForcingRule == null && ForecastForcingRule == null)
            {
                context.AddError($"The control rule '{Name}' has neither a hindcast nor a forecast forcing rule.");
            }

            foreach (var forcingRule in new[] { HindcastForcingRule, ForecastForcingRule }.SelectNonNull())
            {
                if (string.IsNullOrWhiteSpace(forcingRule.LinkId))
                {
                    context.AddError($"A forcing rule of the control rule '{Name}' has no model element.");
                }

                if (forcingRule.Input == null)
                {
                    context.AddError($"A forcing rule of the control rule '{Name}' has no input.");
                }
            }
        }
    }

    /// <summary>A control rule of a pump: its forcing rules give flow set points.</summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class ModelPumpControlRule : ModelControlRuleBase
    {
    }

    /// <summary>A control rule of a valve: its forcing rules give positions or opening percentages.</summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class ModelValveControlRule : ModelControlRuleBase
    {
    }

    /// <summary>
    /// A group of control rules that a run configuration applies together.
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class ModelControlRuleGroup : HydraulicModelElement
    {
        public ModelControlRuleGroup()
        {
            ControlRulesCollection = new EntityCollection<ModelControlRuleBase>();
        }

        /// <summary>Gets the rules of the group.</summary>
        public IList<ModelControlRuleBase> ControlRules => ControlRulesCollection.Collection;

        [DataMember(Name = nameof(ControlRules))]
        [ConfigurationPersistable]
        private EntityCollection<ModelControlRuleBase> ControlRulesCollection { get; set; }
    }

    /// <summary>
    /// Drives one model element (<see cref="LinkId"/>) from an input.
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public abstract class ModelForcingRuleBase
    {
        /// <summary>Gets or sets the id of the driven element in the model structure.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public string LinkId { get; set; }

        /// <summary>Gets or sets the values of the rule.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public ModelForcingRuleInputBase Input { get; set; }
    }

    /// <summary>A forcing rule whose values are flows (e.g. a pump's flow limit).</summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class FlowForcingRule : ModelForcingRuleBase
    {
    }

    /// <summary>A forcing rule whose values are absolute positions (elevations).</summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class AbsolutePositionForcingRule : ModelForcingRuleBase
    {
    }

    /// <summary>A forcing rule whose values are opening fractions (0 closed, 1 fully open).</summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class OpeningPercentageForcingRule : ModelForcingRuleBase
    {
    }
}
