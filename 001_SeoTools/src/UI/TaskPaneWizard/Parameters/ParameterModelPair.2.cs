namespace SeoTools.UI.TaskPaneWizard.Parameters
{
    /// <summary>
    /// Pairs a parameter with its model. The parameterless constructor leaves both at their
    /// defaults until they are set.
    /// </summary>
    public class ParameterModelPair<TParameter, TModel>
    {
        #region Required Data

        public TParameter Parameter { get; set; }

        public TModel Model { get; set; }

        #endregion

        #region Constructors

        public ParameterModelPair() { }

        public ParameterModelPair(TParameter parameter, TModel model)
        {
            Parameter = parameter;
            Model = model;
        }

        #endregion
    }
}
