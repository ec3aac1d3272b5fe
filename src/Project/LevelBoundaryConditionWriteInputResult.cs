namespace FendaVia.Influx.Hydra.Project
{
    /// <summary>
    /// Represent the result of writting the level boundary condition inputs of the submodel.
    /// </summary>
    public class LevelBoundaryConditionWriteInputResult
    {
        /// <summary>
        /// Gets or sets the input content of boundary condition to write on submodel.
        /// </summary>
        public string InputContent { get; set; }

        /// <summary>
        /// Gets or sets whether the boundary condition input content has at least one variable
        /// convertered into a boundary condition.
        /// </summary>
        public bool HasAtLeastOneVariable { get; set; }
    }
}
