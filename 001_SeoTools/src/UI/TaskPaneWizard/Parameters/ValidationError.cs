/*
 * Pairs a validation message with the parameter it concerns.
 */
namespace SeoTools.UI.TaskPaneWizard.Parameters {
    public class ValidationError {
        public string ErrorText { get; set; }
        public IParameter Parameter { get; set; }
    }
}
