// Namespaces that the code of the front end uses without naming them in each file.
global using Frontend.Web.Data;
global using Frontend.Web.Clients;
global using Shared.Code;
