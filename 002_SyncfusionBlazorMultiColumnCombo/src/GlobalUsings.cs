/*
 * Type names the component takes from the grid under names of its own or that two imported
 * namespaces share:
 * - TextWrapElement names the part of the popup grid whose text wraps (Both, Header, Content). The
 *   component hands it straight to the grid's text-wrap settings (GridTextWrapSettings.WrapMode),
 *   so it is the grid's WrapMode. TextOverflowMode is the grid's own and needs no alias.
 * - FailureEventArgs is the grid's action-failure argument (GridEvents.OnActionFailure); the
 *   inputs namespace, also imported, has an uploader argument of the same name.
 */
global using TextWrapElement = Syncfusion.Blazor.Grids.WrapMode;
global using FailureEventArgs = Syncfusion.Blazor.Grids.FailureEventArgs;
