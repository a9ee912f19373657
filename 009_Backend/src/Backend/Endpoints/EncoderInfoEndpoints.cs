/*
 * Registers a group of GET endpoints under "encoderinfo" that report on a connected encoder. The
 * main endpoint reads live values for one client through the connection manager and merges them
 * with the product-table row whose EncoderName equals the family derived from the catalog number.
 * The remaining endpoints return either one text column from that same row, chosen by a catalog
 * number in the route, or the client's firmware string. Services are resolved once
 * at mapping time and captured by the handler closures, so every request reuses those same
 * instances.
 */
using BackendWeb;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using Shared.Code;
using Shared.DB;
using Shared.Models;

namespace Backend.Endpoints
{
    /// <summary>
    /// Static holder for the extension method that wires up the encoder info routes.
    /// </summary>
    public static class EncoderInfoEndpoints
    {
        /// <summary>
        /// Maps every route below onto one group and returns that group, so the caller can attach
        /// shared filters or metadata to all of them at once.
        /// </summary>
        public static RouteGroupBuilder MapEncoderInfoEndpoints(this WebApplication app)
        {
            // These locals are captured by the handler lambdas and live as long as the routes do.
            IEncoderConnectionManager _encoderConnectionManager;
            IHttpSingletonService _encoderHttpSingletonService;

            // The scope exists only to resolve services; it is disposed at the end of this block,
            // yet the handlers keep using the instances resolved inside it on every request.
            using (var scope = app.Services.CreateScope())
            {
                var services = scope.ServiceProvider;

                _encoderHttpSingletonService = services.GetRequiredService<IHttpSingletonService>();
                _encoderConnectionManager = services.GetRequiredService<IEncoderConnectionManager>();

                ServiceLifetimeReporter serviceReporter = services.GetRequiredService<ServiceLifetimeReporter>();
                // Passes a fixed label to the lifetime reporter; the label carries no per-request
                // value.
                serviceReporter.ReportServiceLifetimeDetails($"EncoderInfoEndpoints ID:  ");

            }

            var logger = LogManager.GetCurrentClassLogger();
            // Runs once at startup and logs the singleton's Id, not per request.
            logger.Debug($"MapEncoderInfoEndpoints " + _encoderHttpSingletonService.Id);


            // Every route below is prefixed, e.g. GET encoderinfo/abc reaches the first handler
            // with clientId "abc".
            var encoderInfoGroup = app.MapGroup("encoderinfo");

            // Get encoder Info details with ClientId
            encoderInfoGroup.MapGet("/{clientId}", async (string clientId, EECdataContext dbContext) =>
            {
                Console.WriteLine($"{clientId}: Get Encoder Info Details");

                // GetNCP is called again for each of the four device values instead of being kept
                // in a local.
                string fW_Version = _encoderConnectionManager.GetNCP(clientId).GetFwVersionAsStr();
                string catalogNumber = _encoderConnectionManager.GetNCP(clientId).GetCatlogNumber();
                string serialNumber = _encoderConnectionManager.GetNCP(clientId).GetSerialNumber();
                // An empty serial, or the literal text "null", is replaced by nine zeros so the
                // response always carries a serial string.
                if (string.IsNullOrEmpty(serialNumber) || serialNumber == "null")
                {
                    serialNumber = "000000000";
                }
                // The numeric SSI resolution gets a unit suffix, e.g. 25 becomes "25 bit".
                string resolution = _encoderConnectionManager.GetNCP(clientId).GetSsiResolution().ToString() + " bit";
                // The family is also the key for the product lookup below, which derives it again
                // from the same catalog number.
                string family = Utilities.GetFamilyTypeFromCatalogNumber(catalogNumber);

                // Get the encoder information from the database
                var encoderRow = await dbContext.EncoderProducts.FirstOrDefaultAsync(e => e.EncoderName == Utilities.GetFamilyTypeFromCatalogNumber(catalogNumber));

                // When no product row matches the family, all six product fields stay null in the
                // response; when a row exists, each column goes through ConvertNullToEmpty.
                string? imageName = null, description1 = null, description2 = null, productGuide = null, drawing = null, atr = null;
                if (encoderRow != null)
                {
                    imageName = Utilities.ConvertNullToEmpty(encoderRow.EncoderImage);
                    description1 = Utilities.ConvertNullToEmpty(encoderRow.EncoderDescription1);
                    description2 = Utilities.ConvertNullToEmpty(encoderRow.EncoderDescription2);
                    productGuide = Utilities.ConvertNullToEmpty(encoderRow.ProductGuide);
                    drawing = Utilities.ConvertNullToEmpty(encoderRow.EncoderDrawing);
                    atr = Utilities.ConvertNullToEmpty(encoderRow.EncoderATR);
                }

                // The response model merges the live device values with the catalog values from
                // the product row.
                var encoderInformartionModel = new EncoderInformationModel()
                {
                    FW_Version = fW_Version,
                    CatalogNumber = catalogNumber,
                    SerialNumber = serialNumber,
                    Resolution = resolution,
                    Family = family,

                    // Encoder Product 
                    ImageName = imageName,
                    Description1 = description1,
                    Description2 = description2,
                    ProductGuide = productGuide,
                    Drawing = drawing,
                    ATR = atr,
                    
                };
                // Logs the whole model through its ToString override, prefixed with the client id.
                Console.WriteLine($"{clientId}: {encoderInformartionModel.ToString()}");

                // Returns 200 whether or not a product row was found.
                return Results.Ok(encoderInformartionModel);
            });

            // Get encoder Info details
            encoderInfoGroup.MapGet("/fw/{clientId}", async (string clientId) =>
            {
                // Like the first handler, this one reads the NCP of the encoder chosen by clientId.
                Console.WriteLine("Get FW Version");

                // The version text is prefixed, giving a string of the form "FW version: "
                // followed by the device's version string.
                var fw_Version = "FW version: " + _encoderConnectionManager.GetNCP(clientId).GetFwVersionAsStr();
                return Results.Ok(fw_Version);
            });

            // Get encoder Info details
            encoderInfoGroup.MapGet("/cat/{clientId}", async (string clientId) =>
            {
                // Neither clientId nor any device is consulted here.
                Console.WriteLine("Get Catalog Number");


                // Always returns the same fixed string.
                return Results.Ok("Jordan Catalog Number");
            });


            // Get encoder features
            encoderInfoGroup.MapGet("/features/{clientId}/{catalogNumber}", async (string clientId, string catalogNumber, EECdataContext dbContext) =>
            {
                // This handler and the handlers after it share one pattern: derive the family from
                // the route's catalogNumber, take the first product row whose EncoderName matches,
                // and return one column.
                Console.WriteLine($"Get encoder features for {catalogNumber}");

                // With no matching row the result stays the empty string, and the status is 200 in
                // both cases; clientId is not used.
                var encoderFeatures = await dbContext.EncoderProducts.FirstOrDefaultAsync(e => e.EncoderName == Utilities.GetFamilyTypeFromCatalogNumber(catalogNumber));
                string encoderToolTip = "";
                if (encoderFeatures != null)
                {
                    encoderToolTip = Utilities.ConvertNullToEmpty(encoderFeatures.EncoderFeatures);
                }

                return Results.Ok(encoderToolTip);
            });

            // Get encoder image
            encoderInfoGroup.MapGet("/image/{clientId}/{catalogNumber}", async (string clientId, string catalogNumber, EECdataContext dbContext) =>
            {
                // Returns the EncoderImage column of the matching row, or the empty string when no
                // row matches.
                var encoderImage = await dbContext.EncoderProducts.FirstOrDefaultAsync(e => e.EncoderName == Utilities.GetFamilyTypeFromCatalogNumber(catalogNumber));
                string encoderToolTip = "";
                if (encoderImage != null)
                {
                    encoderToolTip = Utilities.ConvertNullToEmpty(encoderImage.EncoderImage);
                }

                return Results.Ok(encoderToolTip);
            });

            // Get encoder unique values
            encoderInfoGroup.MapGet("/uniquevalues/{clientId}/{catalogNumber}", async (string clientId, string catalogNumber, EECdataContext dbContext) =>
            {
                Console.WriteLine($"Get encoder unique values for {catalogNumber}");

                // Returns the EncoderUniqueValues column of the first row for the derived family,
                // or the empty string when none exists.
                var encoderUniqueValues = await dbContext.EncoderProducts.FirstOrDefaultAsync(e => e.EncoderName == Utilities.GetFamilyTypeFromCatalogNumber(catalogNumber));
                string encoderToolTip = "";
                if (encoderUniqueValues != null)
                {
                    encoderToolTip = Utilities.ConvertNullToEmpty(encoderUniqueValues.EncoderUniqueValues);
                }

                return Results.Ok(encoderToolTip);
            });

            // Get encoder general info
            encoderInfoGroup.MapGet("/general/{clientId}/{catalogNumber}", async (string clientId, string catalogNumber, EECdataContext dbContext) =>
            {
                Console.WriteLine($"Get encoder general info for {catalogNumber}");

                // Returns the EncoderGeneral column of the matching row, or the empty string when
                // no row matches.
                var encoderGeneral = await dbContext.EncoderProducts.FirstOrDefaultAsync(e => e.EncoderName == Utilities.GetFamilyTypeFromCatalogNumber(catalogNumber));
                string encoderToolTip = "";
                if (encoderGeneral != null)
                {
                    encoderToolTip = Utilities.ConvertNullToEmpty(encoderGeneral.EncoderGeneral);
                }

                return Results.Ok(encoderToolTip);
            });

            // Get encoder mechanical info
            encoderInfoGroup.MapGet("/mechanical/{clientId}/{catalogNumber}", async (string clientId, string catalogNumber, EECdataContext dbContext) =>
            {
                Console.WriteLine($"Get encoder mechanical info for {catalogNumber}");

                // Returns the EncoderMechanical column of the matching row, or the empty string
                // when no row matches.
                var encoderMechanical = await dbContext.EncoderProducts.FirstOrDefaultAsync(e => e.EncoderName == Utilities.GetFamilyTypeFromCatalogNumber(catalogNumber));
                string encoderToolTip = "";
                if (encoderMechanical != null)
                {
                    encoderToolTip = Utilities.ConvertNullToEmpty(encoderMechanical.EncoderMechanical);
                }

                return Results.Ok(encoderToolTip);
            });

            // Get encoder electrical info
            encoderInfoGroup.MapGet("/electrical/{clientId}/{catalogNumber}", async (string clientId, string catalogNumber, EECdataContext dbContext) =>
            {
                Console.WriteLine($"Get encoder electrical info for {catalogNumber}");

                // Returns the EncoderElectrical column of the matching row, or the empty string
                // when no row matches.
                var encoderElectrical = await dbContext.EncoderProducts.FirstOrDefaultAsync(e => e.EncoderName == Utilities.GetFamilyTypeFromCatalogNumber(catalogNumber));
                string encoderToolTip = "";
                if (encoderElectrical != null)
                {
                    encoderToolTip = Utilities.ConvertNullToEmpty(encoderElectrical.EncoderElectrical);
                }

                return Results.Ok(encoderToolTip);
            });

            // Get encoder environmental info
            encoderInfoGroup.MapGet("/environmental/{clientId}/{catalogNumber}", async (string clientId, string catalogNumber, EECdataContext dbContext) =>
            {
                Console.WriteLine($"Get encoder environmental info for {catalogNumber}");

                // Returns the EncoderEnvironmental column of the matching row, or the empty string
                // when no row matches.
                var encoderEnvironmental = await dbContext.EncoderProducts.FirstOrDefaultAsync(e => e.EncoderName == Utilities.GetFamilyTypeFromCatalogNumber(catalogNumber));
                string encoderToolTip = "";
                if (encoderEnvironmental != null)
                {
                    encoderToolTip = Utilities.ConvertNullToEmpty(encoderEnvironmental.EncoderEnvironmental);
                }

                return Results.Ok(encoderToolTip);
            });


            // The caller receives the group after all routes are mapped.
            return encoderInfoGroup;
        }
    }
}
