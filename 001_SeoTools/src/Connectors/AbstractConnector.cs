/*
 * Provides the base for connectors configured from XML. The constructor reads the connector's
 * attributes. Init then builds the parameter list from the Parameters element and appends Fields,
 * ExcludeHeadersInResult and Take, in that order. ValidateArgs, GetModel and the formula all read
 * argument values in this list order. Select buttons on parameters open pick-list dialogs that run
 * other connectors of the same suite, passing arguments mapped from this connector's values.
 * GetModel turns the formula values into a dictionary model with suite settings, page cursor
 * state, headers and prepare-connector results, and CompileTemplate renders Razor text against
 * that model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Xml.Linq;
using ExcelDna.Integration;
using SeoTools.Connectors.Paging;
using SeoTools.Razor;
using SeoTools.UI;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.UI.TaskPaneWizard.Parameters;
using SeoTools.UI.TaskPaneWizard.Parameters.CheckBox;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists.FieldsListBox;
using SeoTools.UI.TaskPaneWizard.Parameters.Numeric;
using SeoTools.UI.TaskPaneWizard.Parameters.TextBox;
using SeoTools.UI.TaskPaneWizard.Views;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;
using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;

namespace SeoTools.Connectors {
    public abstract class AbstractConnector {
        /// <summary>
        /// Read from the HelpUrl attribute in Init and passed to the wizard view.
        /// </summary>
        private string _helpUrl;
        /// <summary>
        /// Built in Init and walked by ModelWithPrepareValues, so Init must run before GetModel; a
        /// foreach over a null list throws.
        /// </summary>
        private List<PrepareInstruction> _prepare;
        private string _razorFunctions;

        /// <summary>
        /// Makes Init run its body once; later calls return at once, so parameters are not added
        /// twice.
        /// </summary>
        private bool _initialized = false;

        private static readonly Regex IdentifyJsonPathSyntax = new Regex( @"(?<!@)@(?!@)", RegexOptions.Compiled );

        /// <summary>
        /// Lazy, so GetHeaders runs on first access and not in the constructor. Subclass code in
        /// GetHeaders can therefore rely on LoadConfig having finished.
        /// </summary>
        public Lazy<ResultField[]> Headers;

        /// <summary>
        /// Receives values in parameter order. The cache argument is passed as null by every caller
        /// in this class.
        /// </summary>
        public abstract Task<ResultCell[,]> GetResult( object[] values, bool hideStatusBar, PageCursor cursor, Dictionary<string, object> cache, CancellationToken ct );

        public abstract ResultField[] GetHeaders();

        public abstract Task ShowDebugger( ConnectorModel model, PageCursor cursor );

        /// <summary>
        /// Headers is wrapped before LoadConfig but only evaluated later, from Init, TableValue or
        /// AllowExcludeHeaders.
        /// </summary>
        protected AbstractConnector( XElement xmlDefinition, Suite suite ) {
            Suite = suite;
            Headers = new Lazy<ResultField[]>( GetHeaders );

            LoadConfig( xmlDefinition );
        }

        public string Identifier { get; set; }

        /// <summary>
        /// Joins the suite and connector identifiers with a dot, for example "MySuite" and "Rank"
        /// give "MySuite.Rank". This string is the first formula argument and is matched in
        /// ReadFormula.
        /// </summary>
        public string FullIdentifier => Suite.Identifier + "." + Identifier;

        public string Title { get; set; }

        public bool AvailableInSpider { get; set; }

        public string HelpText { get; set; }

        public string Group { get; set; }

        public List<IParameter> Parameters { get; set; }

        public Suite Suite { get; set; }

        public bool Hidden { get; set; }

        public AbstractPaging Paging { get; set; }

        /// <summary>
        /// A connector counts as a table when it has more than one header or uses paging.
        /// GetWizardView passes the negation as SimpleValue.
        /// </summary>
        public virtual bool TableValue => Headers.Value.Length > 1 || Paging != null;

        public bool RequirePro => !Suite.IsSponsored;

        public XElement XmlDefinition { get; set; }

        /// <summary>
        /// The Fields and ExcludeHeadersInResult parameters are added only when this is true;
        /// subclasses may override it.
        /// </summary>
        public virtual bool AllowExcludeHeaders => Headers.Value.Length > 1;

        public virtual void LoadConfig( XElement xmlDefinition ) {
            XmlDefinition = xmlDefinition;
            // Takes the Id attribute first and falls back to Identifier. When neither attribute is
            // present, AttributeValueOrThrow fails, so every definition needs one of them.
            Identifier = XmlUtils.AttributeValueOrDefault<string>( xmlDefinition, "Id", null ) ?? XmlUtils.AttributeValueOrThrow<string>( xmlDefinition, "Identifier" );
            // Title falls back to the identifier when the attribute is absent.
            Title = XmlUtils.AttributeValueOrDefault<string>( xmlDefinition, "Title", Identifier );
            AvailableInSpider = XmlUtils.AttributeValueOrDefault<bool>( xmlDefinition, "AvailableInSpider", false );
            Hidden = XmlUtils.AttributeValueOrDefault<bool>( XmlDefinition, "Hidden", false );
            Group = XmlUtils.AttributeValueOrDefault<string>( XmlDefinition, "Group", "Other" );
            HelpText = XmlUtils.AttributeValueOrDefault<string>( XmlDefinition, "HelpText", null );
        }

        public virtual void Init() {
            if( _initialized ) return;

            // Replaces the HelpText from LoadConfig with HelpTooltip when that attribute exists,
            // and otherwise rereads HelpText.
            HelpText = XmlUtils.AttributeValueOrDefault<string>( XmlDefinition, "HelpTooltip", XmlUtils.AttributeValueOrDefault<string>( XmlDefinition, "HelpText" ) );
            _helpUrl = XmlUtils.AttributeValueOrDefault<string>( XmlDefinition, "HelpUrl", null );

            // Each child of the Parameters element becomes one parameter, in document order. Its
            // select delegate is built by GenerateSelectValueDelegate.
            Parameters = XmlUtils.GetElements( XmlDefinition, "Parameters.*" )
                .Select( e => new ParameterFactory().Create( e, GenerateSelectValueDelegate, Suite.Settings ) ).ToList();

            _razorFunctions = XmlUtils.ChildValueOrDefault<string>( XmlDefinition, "RazorFunctions" );

            // Forces GetHeaders to run here, so the header list is fixed before the Fields
            // parameter and the prepare instructions are built from it.
            var headers = Headers.Value;

            if( AllowExcludeHeaders ) {
                // The Fields list is added only when there is more than one header.
                // ExcludeHeadersInResult is added whenever AllowExcludeHeaders is true, which
                // matters when a subclass overrides it.
                if( headers.Length > 1 )
                    Parameters.Add( CreateFieldsParameter( headers ) );
                Parameters.Add( new CheckBoxParameter {
                    Title = "Exclude headers in result",
                    Identifier = "ExcludeHeadersInResult",
                    DefaultValue = false
                } );
            }

            // Prepare instructions are built from the same header array that the Fields parameter
            // uses.
            _prepare = PrepareInstruction.BuildList( XmlDefinition, Headers.Value );

            // Take is appended last. Its missing limits default to a minimum of 1, an increment of
            // 1 and no practical maximum, and its default value falls back to the page size.
            if( Paging?.ShowTake == true ) {
                Parameters.Add( new NumericUpDownParameter {
                    Title = Paging.BatchParameter != null ? "Max results per item" : "Max results",
                    Identifier = "Take",
                    Required = false,
                    Minimum = Paging.MinTake ?? 1,
                    Maximum = Paging.MaxTake ?? int.MaxValue,
                    Increment = Paging.IncrementTake ?? 1,
                    DefaultValue = Paging.DefaultTake ?? Paging.PageSize
                } );
            }

            _initialized = true;
        }

        /// <summary>
        /// Returns null when the element has none of the four select attributes, so the parameter
        /// gets no select action. The attributes are read once here and captured by the delegate.
        /// </summary>
        private SelectValueDelegate GenerateSelectValueDelegate( XElement xElement, IParameter p ) {
            // Setup select prevalues.
            var connectorIdSingle = XmlUtils.AttributeValueOrDefault<string>( xElement, "Select.Connector" );
            var connectorIdMulti = XmlUtils.AttributeValueOrDefault<string>( xElement, "MultiSelect.Connector" );
            var connectorIdFilter = XmlUtils.AttributeValueOrDefault<string>( xElement, "FilterSelect.Connector" );
            var textIdsSort = XmlUtils.AttributeValueOrDefault<string>( xElement, "SortSelect.TextIds" );

            if( ( connectorIdSingle == null ) && ( connectorIdMulti == null ) && ( connectorIdFilter == null )
                && ( textIdsSort == null ) )
                return null;

            // When several attributes are set, only the first kind is used: single, then multi,
            // then filter, then sort.
            return () => {
                if( connectorIdSingle != null ) return CreateSingleSelectValue( xElement, p, connectorIdSingle );
                if( connectorIdMulti != null ) return CreateMultiSelectValue( xElement, p, connectorIdMulti );
                if( connectorIdFilter != null ) return CreateFilterSelectValue( xElement, p, connectorIdFilter );
                if( textIdsSort != null ) return CreateSortiSelectValue( xElement, p, textIdsSort );
                return null;
            };
        }

        /// <summary>
        /// Returns null when the parent text box is empty, and throws CancelledException when suite
        /// settings are invalid or nothing was chosen.
        /// </summary>
        private string CreateSingleSelectValue( XElement xElement, IParameter p, string connectorId ) {
            AbstractConnector connector = Suite.GetInitializedConnector( connectorId );
            if( connector == null )
                throw new Exception( "No connector with id '" + connectorId + "' in suite '"
                                     + Suite.Identifier + "'." );

            if( !Suite.ValidateSettings() )
                throw new CancelledException();

            if( !TestParentTextBoxValidity( xElement ) )
                return null;

            // Validate fields
            var args = GetConnectorArguments( connector );
            args = connector.ValidateArgs( args );

            // A non-null cursor turns on paging in the dialog. The pagination callback advances
            // that same cursor before the next load.
            var cursor = connector.Paging?.GetPageCursorSelectValue();
            var allPages = new List<KeyValuePair<string, string[]>>();

            var controller = new UISelectValueController( "Select " + p.Title,
                                                          connector.Headers.Value.Select( e => e.Title ).ToArray(),
                                                          cursor != null,
                                                          async () => {
                                                              // Runs the target connector without a status bar and
                                                              // without cancellation. The cells are then
                                                              // normalised to strings before they are listed.
                                                              var values = await Task.Run( () => connector.GetResult( args, true, cursor, null, CancellationToken.None ) );
                                                              AdjustResultsFormat( values );

                                                              // Each row becomes one entry whose key is column 0
                                                              // and whose extra texts are columns 1 to 4 from
                                                              // GetSelectValues.
                                                              var pages = Enumerable.Range( 0, values.GetLength( 0 ) )
                                                                  .Select( i => new KeyValuePair<string, string[]>( values[ i, 0 ].Value.ToString(), GetSelectValues( values, i ) ) )
                                                                  .ToList();

                                                              // allPages is captured by the closure and grows with
                                                              // every load. With paging, the dialog receives all
                                                              // rows loaded so far; without it, only the current
                                                              // rows.
                                                              allPages = allPages.Concat( pages ).ToList();

                                                              return cursor != null ? allPages : pages;
                                                          },
                                                          () => new SelectValuePaginationInfo( cursor.IncrPage(), cursor ) );

            var selectedValue = controller.Select();
            if( selectedValue == null )
                throw new CancelledException();

            return selectedValue;
        }

        /// <summary>
        /// The target connector must have a Fields parameter containing an Id item. Column
        /// positions are taken from that parameter's item order, so the result columns are expected
        /// to follow it.
        /// </summary>
        private string CreateMultiSelectValue( XElement xElement, IParameter p, string connectorId ) {
            AbstractConnector connector = Suite.GetInitializedConnector( connectorId );
            if( connector == null )
                throw new Exception( "No connector with id '" + connectorId + "' in suite '"
                                     + Suite.Identifier + "'." );

            if( !Suite.ValidateSettings() )
                throw new CancelledException();

            if( !TestParentTextBoxValidity( xElement ) )
                return null;

            // Validate fields
            var args = GetConnectorArguments( connector );
            args = connector.ValidateArgs( args );

            // The Result accesses below block until the connector has finished.
            var values = Task.Run( async () => await connector.GetResult( args, true, null, null, CancellationToken.None ) );
            var fieldsParameter = (FieldsListBoxParameter)connector.Parameters.FirstOrDefault( e => e.Identifier == "Fields" );
            var idPos = fieldsParameter.Items.ToList().FindIndex( e => e.Identifier == "Id" );
            // Group and Description are optional and become empty strings when the Fields items do
            // not contain them.
            if( idPos < 0 )
                throw new Exception( "'Id' field missing in MultiSelectValue controller." );

            var titlePost = fieldsParameter.Items.ToList().FindIndex( e => e.Identifier == "Title" );
            var groupPos = fieldsParameter.Items.ToList().FindIndex( e => e.Identifier == "Group" );
            var descriptionPos = fieldsParameter.Items.ToList().FindIndex( e => e.Identifier == "Description" );
            var entries = new List<object>();
            for( var i = 0; i <= values.Result.GetUpperBound( 0 ); i++ ) {
                var entry = new {
                                    Identifier = values.Result[ i, idPos ].Value.ToString(),
                                    Title      = titlePost < 0 ? values.Result[ i, idPos ].Value.ToString() : values.Result[ i, titlePost ].Value.ToString(),
                                    Group      = groupPos < 0 ? string.Empty : values.Result[ i, groupPos ].Value.ToString(),
                                    Help       = descriptionPos < 0 ? string.Empty : values.Result[ i, descriptionPos ].Value.ToString(),
                                };
                entries.Add( entry );
            }

            // The dialog starts with the parameter's current comma-separated value selected.
            // SelectedFields is read back after ShowDialog to get the edited choice.
            var settings = new UISelectFieldsModel {
                                                       WindowTitle      = "Select ítems",
                                                       IdField          = "Identifier",
                                                       LabelField       = "Title",
                                                       GroupField       = "Group",
                                                       DescriptionField = "Help",
                                                       DataSource       = entries,
                                                       SelectedFields   = p.GetValues()[ 0 ]?.ToString() ?? string.Empty
                                                   };

            // Display window
            var window = WindowFactory.SetupWindow( new UISelectFieldsWindow( settings ) );
            window.ShowDialog();

            // Return results
            return settings.SelectedFields;
        }

        /// <summary>
        /// Opens a filter builder for the fields listed by another connector. It returns a filter
        /// string such as "a==x;b&gt;3", in which ";" joins with And and "," joins with Or.
        /// </summary>
        private string CreateFilterSelectValue( XElement xElement, IParameter p, string connectorId ) {
            AbstractConnector connector = Suite.GetInitializedConnector( connectorId );
            if( connector == null )
                throw new Exception( "No connector with id '" + connectorId + "' in suite '"
                                     + Suite.Identifier + "'." );

            if( !Suite.ValidateSettings() )
                throw new CancelledException();

            if( !TestParentTextBoxValidity( xElement ) )
                return null;

            // A comma list of operator codes from the table below. The dialog offers only these
            // operators for every field.
            var operatorsValue = XmlUtils.AttributeValueOrDefault<string>( xElement, "FilterSelect.Operators" );
            if( operatorsValue == null )
                throw new Exception( "'FilterSelect.Operators' XML tag missing." );

            // Validate fields
            var args = GetConnectorArguments( connector );
            args = connector.ValidateArgs( args );

            var values = Task.Run( async () => await connector.GetResult( args, true, null, null, CancellationToken.None ) );
            var fieldsParameter = (FieldsListBoxParameter)connector.Parameters.FirstOrDefault( e => e.Identifier == "Fields" );
            var idPos = fieldsParameter.Items.ToList().FindIndex( e => e.Identifier == "Id" );
            if( idPos < 0 )
                throw new Exception( "'Id' field missing in FilterSelectValue controller." );

            var groupPos = fieldsParameter.Items.ToList().FindIndex( e => e.Identifier == "Group" );
            var entries = new List<UIFilterFieldsModel.Field>();

            var operators = new List<UIFilterFieldsModel.Operator>();
            // "e" and "em" both map to "==", so they differ only in label.
            var operatorOptions = new Dictionary<string, UIFilterFieldsModel.Operator> {
                                                                                           { "e", new UIFilterFieldsModel.Operator { Id  = "==", Label = "Equals" } },
                                                                                           { "dne", new UIFilterFieldsModel.Operator { Id = "!=", Label = "Does not equal" } },
                                                                                           { "gt", new UIFilterFieldsModel.Operator { Id = ">", Label = "Greater than" } },
                                                                                           { "lt", new UIFilterFieldsModel.Operator { Id = "<", Label = "Less than" } },
                                                                                           { "gtoet", new UIFilterFieldsModel.Operator { Id = ">=", Label = "Greater than or equal to" } },
                                                                                           { "ltoet", new UIFilterFieldsModel.Operator { Id = "<=", Label = "Less than or equal to" } },
                                                                                           { "em", new UIFilterFieldsModel.Operator { Id = "==", Label = "Exact match" } },
                                                                                           { "bw", new UIFilterFieldsModel.Operator { Id = "^=", Label = "Begins with" } },
                                                                                           { "ew", new UIFilterFieldsModel.Operator { Id = "$=", Label = "Ends with" } },
                                                                                           { "c", new UIFilterFieldsModel.Operator { Id = "=@", Label = "Contains" } },
                                                                                           { "fr", new UIFilterFieldsModel.Operator { Id = "=~", Label = "Full regexp" } },
                                                                                           { "pr", new UIFilterFieldsModel.Operator { Id = "~", Label = "Partial regexp" } }
                                                                                       };
            foreach( var op in operatorsValue.Split( ',' ) ) {
                // An unknown code throws, so a definition typo shows up as soon as the dialog
                // opens.
                if( operatorOptions.ContainsKey( op ) ) operators.Add( operatorOptions[ op ] );
                else throw new Exception( "Operator '" + op + "' not supported in FilterSelector." );
            }

            for( var i = 0; i <= values.Result.GetUpperBound( 0 ); i++ ) {
                // The label is always column 0 and the group defaults to "Items" when no Group
                // field exists.
                var entry = new UIFilterFieldsModel.Field {
                                                              Id        = values.Result[ i, idPos ].Value.ToString(),
                                                              Label     = values.Result[ i, 0 ].Value.ToString(),
                                                              Operators = operators.ToArray(),
                                                              Group     = groupPos < 0 ? "Items" : values.Result[ i, groupPos ].Value.ToString(),
                                                          };
                entries.Add( entry );
            }

            var settings = new UIFilterFieldsModel {
                                                       WindowTitle     = "Filters",
                                                       Fields          = entries.ToArray(),
                                                       BooleanOperator = UIFilterFieldsModel.BooleanOperators.And
                                                   };
            // Parsing the current value fails softly: errors are only reported in debug, and the
            // dialog opens with no preselected filters.
            try {
                // The first separator not preceded by a backslash decides the joiner. For example,
                // "a==1,b==2" gives Or, while "a==1;b==2" or an empty value gives And.
                var isOr = Regex.Match( p.GetValues()[ 0 ]?.ToString() ?? "", @"(?<!\\)(;|,)" );
                settings.BooleanOperator = isOr.Success && isOr.Groups[ 0 ].Value.Equals( "," )
                                               ? UIFilterFieldsModel.BooleanOperators.Or
                                               : UIFilterFieldsModel.BooleanOperators.And;
                var chunks = Regex.Split( p.GetValues()[ 0 ]?.ToString() ?? "", @"(?<!\\)(?:;|,)" );
                // Splits each chunk into a field id of word characters and colons, an operator
                // tried longest first, and the rest as the expression. For example, "src!=x" gives
                // src, != and x.
                var parse = new Regex( @"^([:\w\d]*)(!=|==|=@|!@|=~|!~|>=|<=|>|<)(.*)" );
                settings.SelectedFilters = chunks.Select( e => parse.Match( e ) )
                    .Where( e => e.Success )
                    .Select( e => new UIFilterFieldsModel.Filter {
                                                                     FieldId = e.Groups[ 1 ].Value.Trim(),
                                                                     OperatorId = e.Groups[ 2 ].Value,
                                                                     Expression = e.Groups[ 3 ].Value.Trim().Replace( "\\\\", "\\" ).Replace( "\\;", ";" ).Replace( "\\,", "," )
                                                                 } )
                    .Where( e => !String.IsNullOrEmpty( e.FieldId ) && operators.Any( f => f.Id.Equals( e.OperatorId ) ) && entries.Any( f => f.Id.Equals( e.FieldId ) ) )
                    .ToArray();
            } catch( Exception ex ) {
                SeoToolsUtils.ErrorIfDebug( "GAWizard", "Failed to parse filter.", ex );
            }

            // Display window
            var window = WindowFactory.SetupWindow( new UIFilterFieldsWindow( settings ) );
            window.ShowDialog();

            // Return results
            return String.Join( settings.BooleanOperator == UIFilterFieldsModel.BooleanOperators.Or ? "," : ";",
                                settings.SelectedFilters.Select( e =>
                                                                     e.FieldId
                                                                     + e.OperatorId
                                                                     + e.Expression.Replace( "\\", "\\\\" ).Replace( ";", "\\;" ).Replace( ",", "\\," ) )
                                    .ToArray() );
        }

        /// <summary>
        /// Builds the argument list for another connector of the suite. Its Fields parameter keeps
        /// its own value and ExcludeHeadersInResult is forced to true, so no header row comes back.
        /// Any other parameter takes the value of this connector's parameter with the same
        /// identifier, except Take, or a single null when there is no match. SelectMany flattens
        /// parameters that carry several values.
        /// </summary>
        private object[] GetConnectorArguments( AbstractConnector connector ) {
            return connector.Parameters.SelectMany( e => {
                if( e.Identifier.Equals( "Fields" ) ) return e.GetValues();
                if( e.Identifier.Equals( "ExcludeHeadersInResult" ) ) return new object[] { true };

                var parameter = Parameters.Where( f => !f.Identifier.Equals( "Take" ) ).FirstOrDefault( g => g.Identifier.Equals( e.Identifier ) );
                if( parameter == null ) return new object[ 1 ];
                return parameter.GetValues();

            } ).ToArray();
        }

        /// <summary>
        /// The sortable fields are the comma-separated values of the parameters named in textIds.
        /// For example, a text parameter holding "clicks,ctr" offers clicks and ctr.
        /// </summary>
        private string CreateSortiSelectValue( XElement xElement, IParameter p, string textIds ) {
            var activeFields = Parameters.Where( e => textIds.Split( ',' ).Contains( e.Identifier ) ).SelectMany( e => e.GetValues()[ 0 ]?.ToString().Split( new[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) ).ToList();

            // With no values at all, the user is told which parameters to fill and null is
            // returned, so no dialog opens.
            if( activeFields.Count() == 0 ) {
                var parameterNoValueNames = Parameters.Where( e => textIds.Split( ',' ).Contains( e.Identifier ) ).Select( e => e.Identifier ).ToList();
                MessageBox.Show( parameterNoValueNames.Count == 1
                                     ? "Select at least one item from " + parameterNoValueNames.First()
                                     : "Select at least one item from one of the following text fields:" + Environment.NewLine + String.Join( ", ", parameterNoValueNames ) );
                return null;
            }

            // The current value is read as a comma list in which a leading "-" means descending,
            // for example "-clicks,ctr". Entries naming fields outside the active list are
            // dropped, and a null value gives an empty array through the ?? fallback.
            var settings = new UISortFieldsModel {
                                                     WindowTitle = "Sorting",
                                                     Fields = activeFields.Select( e => new UISortFieldsModel.Field { Id = e, Label = e, Group = "Items" } ).ToArray(),
                                                     SortByFields = p.GetValues()[ 0 ]?.ToString().Split( ',' ).Select( e => e?.Trim() ).Where( e => !String.IsNullOrEmpty( e ) && activeFields.Any( f => f.Equals( e.StartsWith( "-" ) ? e.Substring( 1 ) : e ) ) ).Select( e => new UISortFieldsModel.SortByField { SortOrder = e.StartsWith( "-" ) ? UISortFieldsModel.SortOrder.Desc : UISortFieldsModel.SortOrder.Asc, FieldId = e.EatLeft( '-' ) } ).ToArray() ?? new UISortFieldsModel.SortByField[ 0 ]
                                                 };

            // Display window
            var window = WindowFactory.SetupWindow( new UISortFieldsWindow( settings ) );
            window.ShowDialog();

            // Return results
            return String.Join( ",", settings.SortByFields.Select( e => ( e.SortOrder == UISortFieldsModel.SortOrder.Desc ? "-" : "" ) + e.FieldId ).ToArray() );
        }

        /// <summary>
        /// Returns four slots filled from columns 1 to 4 where they exist. For example, a
        /// three-column result gives the values of columns 1 and 2 followed by two nulls, and a
        /// single-column result gives four nulls.
        /// </summary>
        private string[] GetSelectValues( ResultCell[,] values, int i ) {
            var ret = new string[4];
            if( values.GetUpperBound( 1 ) > 0 ) {
                ret[ 0 ] = values[ i, 1 ].Value.ToString();
                ret[ 1 ] = values.GetUpperBound( 1 ) > 1 ? values[ i, 2 ].Value.ToString() : null;
                ret[ 2 ] = values.GetUpperBound( 1 ) > 2 ? values[ i, 3 ].Value.ToString() : null;
                ret[ 3 ] = values.GetUpperBound( 1 ) > 3 ? values[ i, 4 ].Value.ToString() : null;
            }
            return ret;
        }

        /// <summary>
        /// Returns true when the element names no Parent.Id. Otherwise it throws if no parameter
        /// has that identifier, and returns false after a message box when that parameter's first
        /// value is empty. The label used in the message defaults to the id.
        /// </summary>
        private bool TestParentTextBoxValidity( XElement xElement ) {
            // Validate parent textbox
            var parentTextboxId = XmlUtils.AttributeValueOrDefault<string>( xElement, "Parent.Id" );
            var parentTextboxLabel = XmlUtils.AttributeValueOrDefault<string>( xElement, "Parent.Label", parentTextboxId );
            if( parentTextboxId != null ) {
                if( !Parameters.Any( x => x.Identifier == parentTextboxId ) )
                    throw new Exception( "No textbox with id '" + parentTextboxId + "'." );

                if( String.IsNullOrEmpty( Parameters.Where( x => x.Identifier == parentTextboxId ).FirstOrDefault().GetValues()[ 0 ]?.ToString() ?? "" ) ) {
                    MessageBox.Show( parentTextboxLabel + " input field required to fetch selection list.",
                        "Select based on " + parentTextboxLabel + " filter" );
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Changes the cells in place for display in pick-lists. Excel error values become empty
        /// strings, and dates that carry a number format become text formatted with it.
        /// </summary>
        private void AdjustResultsFormat( ResultCell[,] values ) {
            foreach( ResultCell result in values ) {
                if( result.Value.GetType() == typeof( ExcelError ) )
                    result.Value = String.Empty;
                else if( result.NumberFormat != null && result.Value.GetType() == typeof( DateTime ) )
                    result.Value = ( (DateTime)result.Value ).ToString( result.NumberFormat );

            }
        }

        /// <summary>
        /// Every header becomes a selectable item, and the headers marked Checked form both the
        /// initial and the default selection.
        /// </summary>
        private FieldsListBoxParameter CreateFieldsParameter( IEnumerable<ResultField> fields ) {
            var availableParameters = new List<FieldsListParameterItem>();
            var defaultParameters = new List<FieldsListParameterItem>();
            foreach( var field in fields ) {
                var parameter = new FieldsListParameterItem { Title = field.Title, Identifier = field.Identifier, HelpText = field.HelpText };
                availableParameters.Add( parameter );
                if( field.Checked ) defaultParameters.Add( parameter );
            }

            return new FieldsListBoxParameter {
                Title = "Fields",
                Identifier = "Fields",
                HelpTooltip = "",
                HelpUrl = "",
                Required = true,
                Items = availableParameters,
                Value = defaultParameters,
                DefaultValue = defaultParameters
            };
        }

        public TaskPaneWizardView GetWizardView() {
            // The view's result callback passes no cache. Each call to GetPageCursor asks the
            // paging for a new cursor, and IsReady defers to the suite's settings check.
            var view = new TaskPaneWizardView {
                                                  Identifier = Identifier,
                                                  Title = Title,
                                                  Group = Group,
                                                  Parameters = Parameters,
                                                  HelpText = HelpText,
                                                  HelpUrl = _helpUrl,
                                                  SimpleValue = !TableValue,
                                                  RequirePro = RequirePro,
                                                  GetResultAsync = ( values, hideStatusBar, cursor, cancelToken ) => GetResult( values, hideStatusBar, cursor, null, cancelToken ),
                                                  GetPageCursor = () => Paging?.GetPageCursor(),
                                                  IsReady = Suite.ValidateSettings
                                              };

            // Suite settings command
            var command = Suite.GetSettingsCommand();
            if( command != null )
                view.Commands.Add( command );

            // These are set after construction because the lambdas capture the view itself.
            view.GetFormula = ( dump, transpose ) => GetFormula( dump, transpose, view );
            view.ReadFormula = ( string formula, out bool dump, out bool transpose ) => ReadFormula( formula, out dump, out transpose, view );
            return view;
        }

        public virtual string GetFormula( bool dump, bool transpose, TaskPaneWizardView view ) {
            // Builds a Connector formula whose first argument is FullIdentifier, followed by the
            // view's values in parameter order.
            return TaskPaneWizardUtils.BuildFormula( "Connector", view.GetValues().Prepend( FullIdentifier ).ToArray(), dump, transpose );
        }

        public virtual object[] ReadFormula( string formula, out bool dump, out bool transpose, TaskPaneWizardView view ) {
            // The type list has one more entry than the view's types, for the leading identifier,
            // so the parsed arguments line up with the parameters.
            var types = view.GetValueTypes().Prepend( typeof( string ) );
            var args = SeoToolsUtils.ParseFormulaWithDump( formula, "Connector", out dump, out transpose, types.ToArray() );
            if( !args.Any() ) return null;

            var id = ArrayUtils.Shift( ref args );
            // A formula belonging to another connector yields null, just like a formula with no
            // arguments.
            if( !id.ToString().Equals( FullIdentifier ) ) return null;

            return args;
        }

        #region Commands
        public virtual List<TaskPaneWizardCommand> GetCommands() {
            return new List<TaskPaneWizardCommand>();
        }

        #endregion

        public string CompileTemplate( ConnectorModel model, string razor ) {
            return IdentifyJsonPathSyntax.IsMatch( razor )
                       ? RazorMethods.Render( GetRazorTemplate( razor ), model ).Trim()
                       : razor.Replace( "@@", "@" );
        }

        public string GetRazorTemplate( string razor ) {
            var tpl = new StringBuilder();

            // Connector functions come before suite functions, in a single @functions block that
            // sits ahead of the template text.
            if( !string.IsNullOrEmpty( _razorFunctions ) || !String.IsNullOrEmpty( Suite.RazorFunctions ) ) {
                tpl.AppendLine( "@functions {" );
                if( !String.IsNullOrEmpty( _razorFunctions ) )
                    tpl.AppendLine( _razorFunctions );
                if( !String.IsNullOrEmpty( Suite.RazorFunctions ) )
                    tpl.AppendLine( Suite.RazorFunctions );
                tpl.AppendLine( "}" );
            }

            tpl.AppendLine( razor );
            return tpl.ToString();
        }

        /// <summary>
        /// Values must arrive in parameter order. DynamicDictionary arguments are first flattened
        /// into their values, so a multi-valued parameter may arrive either packed or already
        /// spread out.
        /// </summary>
        public async Task<ConnectorModel> GetModel( object[] values, PageCursor cursor ) {
            var model = new Dictionary<string, object>();

            var unpackedValues = new List<Object>();
            for( int i = 0; i < values.Length; i++ ) {
                if( values[ i ] is DynamicDictionary ) {
                    unpackedValues.AddRange( ( (DynamicDictionary)values[ i ] ).Dictionary.Values );
                } else {
                    unpackedValues.Add( values[ i ] );
                }
            }
            values = unpackedValues.AsEnumerable().Cast<object>().ToArray();
            var valueQueue = new Queue<object>( values );
            // Each parameter dequeues one value, or one value per name when GetValueNames returns
            // names, which are then wrapped in a DynamicDictionary. Queue.Dequeue throws when
            // fewer values than needed were given.
            Parameters.ForEach( parameter => {
                var names = parameter.GetValueNames();
                model.Add( parameter.Identifier, names != null ? ( new DynamicDictionary( names.ToDictionary( i => i, i => valueQueue.Dequeue() ) ) ) : valueQueue.Dequeue() );
            } );

            model.AddRange( Suite.GetSettings() );

            if( cursor != null ) {
                model.Add( "PageCursor", cursor );
                // The cursor cache holds prepare results saved on the first page, so later pages,
                // which skip prepare connectors, still see those values.
                model.AddRange( cursor.Cache );
            }

            model.Add( "Headers", Headers.Value );

            if( Suite.Authenticator != null ) await Suite.Authenticator.AppendToModel( model );
            Paging?.AdjustModelAndPageCursor( new ConnectorModel( model ), cursor );

            if( cursor != null ) {
                // Take goes into the cursor when there is no paging or when the paging shows the
                // Take parameter.
                if( Paging == null || Paging != null && Paging.ShowTake ) {
                    if( model.ContainsKey( "Take" ) ) {
                        cursor.Take = Convert.ToInt32( model[ "Take" ] );
                    }
                }
            }

            return await ModelWithPrepareValues( model, cursor );
        }

        /// <summary>
        /// ret is the same dictionary as model, so each prepare result is visible to the prepare
        /// instructions that follow.
        /// </summary>
        private async Task<ConnectorModel> ModelWithPrepareValues( Dictionary<string, object> model, PageCursor cursor ) {
            var ret = model;
            foreach( var prepare in _prepare ) {
                // Prepare instructions run when there is no cursor, or on page 0. With
                // IgnoreBatches they also run only at batch position 0, since they receive every
                // batch value at once.
                if( cursor == null || ( cursor.BatchPosition <= 0 || !prepare.IgnoreBatches ) && cursor.Page <= 0 ) {
                    // Invoke and add to dictionary.
                    var connector = Suite.GetInitializedConnector( prepare.ConnectorId );
                    if( connector == null )
                        throw new Exception( "No connector with id '" + prepare.ConnectorId + "' in suite '"
                                             + Suite.Identifier + "'." );

                    if( !String.IsNullOrEmpty( prepare.RequiredField ) ) {
                        // The instruction is skipped unless its RequiredField is in the
                        // comma-separated Fields value, compared case-insensitively. For example,
                        // "Title, URL" gives title and url.
                        var fields = model[ "Fields" ].ToString().Split( ',' ).Select( e => e.Trim().ToLower() ).ToArray();
                        if( !fields.Contains( prepare.RequiredField.ToLower() ) ) continue;
                    }

                    // SkipExpr is rendered with the prepare connector's Razor functions, and the
                    // instruction is skipped when the trimmed output equals SkipEquals.
                    if( !String.IsNullOrEmpty( prepare.SkipExpr ) && !String.IsNullOrEmpty( prepare.SkipEquals ) )
                        if( RazorMethods.Render( connector.GetRazorTemplate( prepare.SkipExpr ), new ConnectorModel( model ) ).Trim() == prepare.SkipEquals )
                            continue;

                    var headers = connector.Headers.Value;

                    // Builds one argument per parameter of the prepare connector. Fields keeps
                    // that connector's own selection, and a parameter exposing
                    // InsertFieldsFromConnector takes the Fields value of the named connector.
                    // ExcludeHeadersInResult is true, and the rest come from the model by
                    // identifier; a missing key makes the dictionary indexer throw.
                    var prepareValues = connector.Parameters.Select( e => {
                        if( e.Identifier.Equals( "Fields" ) ) {
                            var fields = connector.Parameters.First( p => p.Identifier == "Fields" ).GetValues();
                            return String.Join( ",", fields );
                        }

                        var prop = e.GetType().GetProperty( "InsertFieldsFromConnector" );
                        if( prop != null ) {
                            var connectorId = prop.GetValue( e, null );
                            if( connectorId != null ) {
                                var connectorSource = connector.Suite.Connectors[ connectorId.ToString() ];
                                return String.Join( ",", connectorSource.Parameters.First( p => p.Identifier == "Fields" ).GetValues() );
                            }
                        }

                        if( e.Identifier.Equals( "ExcludeHeadersInResult" ) )
                            return true;

                        if( prepare.IgnoreBatches && e.Identifier == Paging.BatchParameter ) {
                            // With IgnoreBatches, the batch parameter gets all batch values joined
                            // by newlines, so one call covers every batch.
                            return string.Join( "\n", cursor.BatchValues );
                        }

                        return model[ e.Identifier ];
                    } ).ToArray();

                    var values = await Task.Run( async () => await connector.GetResult( prepareValues, true, null, null, CancellationToken.None ).ConfigureAwait( false ) );
                    // Only row 0 is read. Each value is stored under its header identifier, or
                    // under the connector identifier when the header has none, and copied to the
                    // cursor cache for later pages.
                    for( int i = 0; i < values.GetLength( 1 ) && i < headers.Length; i++ ) {
                        ret[ headers[ i ].Identifier ?? connector.Identifier ] = values[ 0, i ].Value;
                        if( cursor != null ) {
                            cursor.Cache[ headers[i].Identifier ?? connector.Identifier] = values[0, i].Value;
                        }
                    }
                }
            }
            return new ConnectorModel( ret );
        }

        /// <summary>
        /// Each parameter takes its own share of the queue through ReadValues. All errors are
        /// collected, so the single ArgumentException lists every problem in the order of the
        /// parameters.
        /// </summary>
        public object[] ValidateArgs( object[] args ) {
            // Validate arguments
            var errors = new List<ValidationError>();
            var validargs = new List<object>();

            var i2 = new Queue<object>( args );
            foreach( IParameter p in Parameters ) {
                var uVals = p.ReadValues( i2 );
                p.ValidateValues( errors, uVals );
                validargs.AddRange( uVals );
            }

            if( errors.Any() ) throw new ArgumentException( "Invalid arguments for connector '" + FullIdentifier + "':" + Environment.NewLine + String.Join( Environment.NewLine, errors.Select( e => e.ErrorText ).ToArray() ) );
            return validargs.ToArray();
        }

        /// <summary>
        /// Returns null when there is only one available header. Otherwise it keeps the headers
        /// named in the comma-separated Fields value, compared case-insensitively and kept in their
        /// declared order. For example, with A, B and C available, "c, a" gives A and C.
        /// </summary>
        public static ResultField[] GetSelectedHeaders( ConnectorModel model, ResultField[] availableHeaders ) {
            ResultField[] headers = null;
            if( availableHeaders.Length > 1 ) {
                var fields = ( (dynamic)model ).Fields;
                var headerIds = ( (string[])fields.Split( ',' ) ).Select( e => e.Trim().ToLower() ).ToList();
                headers = availableHeaders.Where( e => headerIds.Contains( e.Identifier.Trim().ToLower() ) ).ToArray();
            }
            return headers;
        }

        /// <summary>
        /// Same filtering, but in the order the Fields value lists them. For example, with A, B and
        /// C available, "c, a" gives C and then A.
        /// </summary>
        public static ResultField[] GetSelectedHeadersOrdered( ConnectorModel model, ResultField[] availableHeaders ) {
            ResultField[] headers = null;
            if( availableHeaders.Length > 1 ) {
                var fields = ( (dynamic)model ).Fields;
                var headerIds = ( (string[])fields.Split( ',' ) ).Select( e => e.Trim().ToLower() ).ToList();
                headers = availableHeaders.Where( e => headerIds.Contains( e.Identifier.Trim().ToLower() ) ).OrderBy(a => headerIds.IndexOf(a.Identifier.Trim().ToLower())).ToArray();
            }
            return headers;
        }

        /// <summary>
        /// Single-header connectors never return a header row; otherwise the result is the negation
        /// of ExcludeHeadersInResult.
        /// </summary>
        public static bool GetIncludeHeaders( ConnectorModel model, ResultField[] availableHeaders ) {
            bool includeHeaders = false;
            if( availableHeaders.Length > 1 ) {
                includeHeaders = !( (dynamic)model ).ExcludeHeadersInResult;
            }
            return includeHeaders;
        }

        /// <summary>
        /// Returns null when the model has no Take entry, which happens when no Take parameter was
        /// added and no other source supplied one.
        /// </summary>
        public static int? GetTake( ConnectorModel model ) {
            return model.Dictionary.ContainsKey( "Take" ) ? (int?)( (dynamic)model ).Take : null;
        }
    }
}
