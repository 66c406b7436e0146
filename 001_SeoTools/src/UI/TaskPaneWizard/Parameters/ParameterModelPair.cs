/*
 * Holds a parameter together with its model; the parameterless constructor leaves both at their
 * type defaults.
 */
namespace SeoTools.UI.TaskPaneWizard.Parameters {
    public class ParameterModelPair<TParameter, TModel> {
        public TParameter Parameter { get; set; }
        public TModel Model { get; set; }

        public ParameterModelPair() { }
        public ParameterModelPair(TParameter parameter, TModel model) {
            Parameter = parameter;
            Model = model;
        }
    }
}
