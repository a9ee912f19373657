/*
 * Maps a "constants" group of GET endpoints that serve calibration values from the connected
 * encoder and product specification texts from the local database. The ECR, offset and
 * medium-channel handlers reach the encoder through the connection manager by clientId. The
 * firmware handler does the same. The six specification handlers all
 * follow one pattern: they reduce the catalog number to a family type, take the first
 * EncoderProduct whose EncoderName equals it, and return one text column, or an empty string when
 * no row matches. The EECdataContext is injected into each request's handler by the framework,
 * while the other services are captured once at mapping time.
 */
using BackendWeb;
using Microsoft.EntityFrameworkCore;
using Shared.Code;
using Shared.DB;
using Shared.Dtos;
using Shared.Models;
using System;
using System.Collections.Generic;

namespace Backend.Endpoints;

public static class ConstantsEndpoints
{
    public static RouteGroupBuilder MapConstantsEndpoints(this WebApplication app)
    {
        using (var scope = app.Services.CreateScope())
        {
            var services = scope.ServiceProvider;
            var httpSingletonService = services.GetRequiredService<IHttpSingletonService>();
            var encoderConnectionManager = services.GetRequiredService<IEncoderConnectionManager>();
            var lifetimeReporter = services.GetRequiredService<ServiceLifetimeReporter>();
            lifetimeReporter.ReportServiceLifetimeDetails("ConstantsEndpoints ID:  ");

            var logger = NLog.LogManager.GetCurrentClassLogger();
            logger.Debug("MapConstantsEndpoints " + httpSingletonService.Id.ToString());


            // APIs endpoints
            var group = app.MapGroup("constants");

            // Returns whether a medium channel is available on this encoder.
            group.MapGet("/ismediumChannelavailable/{clientId}", async (string clientId) =>
            {
              // The answer comes straight from the per-client object and is returned as a bare
              // boolean.
              return Results.Ok(encoderConnectionManager.GetNCP(clientId).IsMediumChannelAvailable());
            });

          // Returns the ECR values of the fine, medium and coarse channels.
          group.MapGet("/ecrparameterslist/{clientId}", async (string clientId) =>
            {
              Console.WriteLine(clientId + ": Get ECR parameters list");
              // The list always has three entries in a fixed order (fine, medium, coarse), and
              // each one does its own GetNCP lookup.
              List<ParameterDto> ecrParameters = new List<ParameterDto>()
              {
                new ParameterDto("Fine ECR", encoderConnectionManager.GetNCP(clientId).GetFineEcr()),
                new ParameterDto("Medium ECR", encoderConnectionManager.GetNCP(clientId).GetMediumEcr()),
                new ParameterDto("Coarse ECR", encoderConnectionManager.GetNCP(clientId).GetCoarseEcr())
              };
              return Results.Ok(ecrParameters);
            });


          // Returns the offset parameters that have a name.
          group.MapGet("/offsetparameterslist/{clientId}", async (string clientId) =>
            {
                Console.WriteLine(clientId + ": Get offset parameters list");
                List<ParameterModel> offsetParameters = encoderConnectionManager.GetNCP(clientId).GetOffsetsList();
                List<ParameterDto> offsetParameterList = new List<ParameterDto>();

                // Entries with a null Name are skipped, so the result can be shorter than the
                // source. For example, five offsets with two unnamed ones give three entries.
                for (int i = 0; i < offsetParameters.Count; i++)
                {
                  string? name = offsetParameters[i].Name;
                  if (name != null)
                  {
                    offsetParameterList.Add(new ParameterDto(
                      name,
                      offsetParameters[i].Value));
                  }
                }
                
                return Results.Ok(offsetParameterList);
            });


            // Returns the encoder firmware version string.
            group.MapGet("/fw/{clientId}", async (string clientId) =>
            {
              Console.WriteLine("Get FW Version");

              // The version comes from the encoder chosen by clientId.
              string fwVersion = "FW version: " + encoderConnectionManager.GetNCP(clientId).GetFwVersionAsStr();
              return Results.Ok(fwVersion);
            });


            // Returns a fixed catalog number text.
            group.MapGet("/cat/{clientId}", async (string clientId) =>
            {
              Console.WriteLine("Get Catalog Number");

              // The text is fixed and clientId is not used.
              return Results.Ok("Sample Catalog Number");
            });


            // Returns the encoder features, looked up by catalog number.
            group.MapGet("/features/{clientId}/{catalogNumber}", async (string clientId, string catalogNumber, EECdataContext dbContext) =>
            {
                Console.WriteLine("Get encoder features for " + catalogNumber);

                // Matching is exact equality between EncoderName and the family type taken from
                // the catalog number, so two catalog numbers of the same family get the same row.
                EncoderProduct? encoderProduct = await dbContext.EncoderProducts.FirstOrDefaultAsync(e => e.EncoderName == Utilities.GetFamilyTypeFromCatalogNumber(catalogNumber));
                // Stays empty when no product row matches.
                string result = "";

                if (encoderProduct != null) { 
                    result = Utilities.ConvertNullToEmpty(encoderProduct.EncoderFeatures);
                }

                return Results.Ok(result); 
            });


            // Returns the encoder unique values, looked up by catalog number.
            group.MapGet("/uniquevalues/{clientId}/{catalogNumber}", async (string clientId, string catalogNumber, EECdataContext dbContext) =>
            {
                Console.WriteLine("Get encoder unique values for " + catalogNumber);

                // Same lookup as the features endpoint; only the column returned differs.
                EncoderProduct? encoderProduct = await dbContext.EncoderProducts.FirstOrDefaultAsync(e => e.EncoderName == Utilities.GetFamilyTypeFromCatalogNumber(catalogNumber));
                string result = "";

                if (encoderProduct != null) { 
                    // Returns the unique-values column of the matched product.
                    result = Utilities.ConvertNullToEmpty(encoderProduct.EncoderUniqueValues);
                }

                return Results.Ok(result); 
            });


          // Returns the encoder general information.
          group.MapGet("/general/{clientId}/{catalogNumber}", async (string clientId, string catalogNumber, EECdataContext dbContext) =>
            {
                Console.WriteLine("Get encoder general info for " + catalogNumber);

                // Same family-type lookup, returning the general-information column.
                EncoderProduct? encoderProduct = await dbContext.EncoderProducts.FirstOrDefaultAsync(e => e.EncoderName == Utilities.GetFamilyTypeFromCatalogNumber(catalogNumber));
                string result = "";

                if (encoderProduct != null) { 
                    result = Utilities.ConvertNullToEmpty(encoderProduct.EncoderGeneral);
                }

                return Results.Ok(result); 
            });


            // Returns the encoder mechanical specifications.
            group.MapGet("/mechanical/{clientId}/{catalogNumber}", async (string clientId, string catalogNumber, EECdataContext dbContext) =>
            {
                Console.WriteLine("Get encoder mechanical info for " + catalogNumber);

                // Same family-type lookup, returning the mechanical column.
                EncoderProduct? encoderProduct = await dbContext.EncoderProducts.FirstOrDefaultAsync(e => e.EncoderName == Utilities.GetFamilyTypeFromCatalogNumber(catalogNumber));
                string result = "";

                if (encoderProduct != null) { 
                    result = Utilities.ConvertNullToEmpty(encoderProduct.EncoderMechanical);
                }

                return Results.Ok(result); 
            });


            // Returns the encoder electrical specifications.
            group.MapGet("/electrical/{clientId}/{catalogNumber}", async (string clientId, string catalogNumber, EECdataContext dbContext) =>
            {
                Console.WriteLine("Get encoder electrical info for " + catalogNumber);

                // Same family-type lookup, returning the electrical column.
                EncoderProduct? encoderProduct = await dbContext.EncoderProducts.FirstOrDefaultAsync(e => e.EncoderName == Utilities.GetFamilyTypeFromCatalogNumber(catalogNumber));
                string result = "";

                if (encoderProduct != null) { 
                    result = Utilities.ConvertNullToEmpty(encoderProduct.EncoderElectrical);
                }

                return Results.Ok(result); 
            });


            // Returns the encoder environmental specifications.
            group.MapGet("/environmental/{clientId}/{catalogNumber}", async (string clientId, string catalogNumber, EECdataContext dbContext) =>
            {
                Console.WriteLine("Get encoder environmental info for " + catalogNumber);

                // Same family-type lookup, returning the environmental column.
                EncoderProduct? encoderProduct = await dbContext.EncoderProducts.FirstOrDefaultAsync(e => e.EncoderName == Utilities.GetFamilyTypeFromCatalogNumber(catalogNumber));
                string result = "";

                if (encoderProduct != null) { 
                    result = Utilities.ConvertNullToEmpty(encoderProduct.EncoderEnvironmental);
                }

                // An unmatched catalog number still returns 200 OK with an empty string, not 404.
                return Results.Ok(result); 
            });

            // The group is returned so the caller can configure it further.
            return group;
        }
    }
}
