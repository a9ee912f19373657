/*
 * InitDb creates the SQLite schema of EECdataContext when the database does not exist yet and seeds
 * the product catalogue once, when its table is empty. The seed is a small sample catalogue: one row
 * per encoder model, keyed by the family part of a catalogue number ("VLP-140" for the emulated
 * encoder's "VLP-140-SH-S0-EVL"). Its texts and values are illustrative sample data.
 */
using Microsoft.EntityFrameworkCore;

namespace Shared.DB;

public static class EECdataContextInitializer
{
    public static WebApplication InitDb(this WebApplication app)
    {
        // The context is resolved inside its own scope, and the using disposes the scope, and with
        // it the context it created, when InitDb returns. GetRequiredService throws if no
        // EECdataContext is registered, so startup stops rather than running without a database.
        using var scope = app.Services.CreateScope();
        var dbContext = scope.ServiceProvider.GetRequiredService<EECdataContext>();
        // EnsureCreated builds the schema only when the database does not exist yet. It does not
        // migrate a database that already exists, so a changed EncoderProduct shape is not applied
        // to a database file already on disk.
        dbContext.Database.EnsureCreated();
        // The check runs after EnsureCreated, so on a fresh database it sees the table just
        // created, empty, and seeds it. Seeding keys on the whole table, not on each product: if
        // any row exists, none of the sample rows are added, so restarts add no duplicates and a
        // partly filled table is left as it is.
        if (!dbContext.EncoderProducts.Any())
        {
            // AddRange only tracks the new rows; nothing reaches the database until SaveChanges.
            dbContext.EncoderProducts.AddRange(SeedProducts());
            // One SaveChanges writes all eight rows in a single transaction. If it throws, none
            // are committed, the table stays empty, and the next InitDb tries the seed again.
            dbContext.SaveChanges();
        }
        return app;
    }

    /// <summary>
    /// Builds one row. The image, URL, drawing, guide and ATR columns are derived from name and
    /// family, not passed in. For example, name "VLP-140" with family "VLP" gives image
    /// images/encoders/VLP-140.png, drawing docs/drawings/VLP-140.pdf and guide
    /// docs/guides/VLP-guide.pdf. Every model of a family shares one guide path, while drawing,
    /// image and ATR are per model; the URL uses the lower-cased name.
    /// </summary>
    private static EncoderProduct Product(string name, string family, string description1, string description2,
        string features, string uniqueValues, string general, string mechanical, string electrical, string environmental) => new()
    {
        EncoderName = name,
        FamilyCode = family,
        EncoderDescription1 = description1,
        EncoderDescription2 = description2,
        EncoderFeatures = features,
        EncoderUniqueValues = uniqueValues,
        EncoderGeneral = general,
        EncoderMechanical = mechanical,
        EncoderElectrical = electrical,
        EncoderEnvironmental = environmental,
        EncoderImage = "images/encoders/" + name + ".png",
        ProductUrl = "https://company-site.example/products/" + name.ToLowerInvariant() + "/",
        EncoderDrawing = "docs/drawings/" + name + ".pdf",
        ProductGuide = "docs/guides/" + family + "-guide.pdf",
        EncoderATR = "docs/atr/" + name + "-ATR.pdf",
    };

    /// <summary>
    /// Spec columns are flat strings of alternating label and value separated by ';', so "Supply
    /// voltage;5 V ±5%" is one pair. Every seed row shares this text.
    /// </summary>
    private const string Electrical =
        "Supply voltage;5 V ±5%;Current consumption;< 90 mA;Interface;SSI / BiSS-C;Output code;Binary;Connector;Cable, 1 m shielded";
    /// <summary>
    /// Like Electrical, this environmental text is passed unchanged to every seed row, so only the
    /// other spec columns tell the models apart.
    /// </summary>
    private const string Environmental =
        "Operating temperature;-40 °C to +85 °C;Storage temperature;-55 °C to +105 °C;Protection;IP40;Humidity;98% non-condensing;Shock;100 g, 11 ms;Vibration;20 g, 10-2000 Hz;EMC;IEC 61000-6-2 / 6-4";

    /// <summary>
    /// Eight sample rows across four families (VLP, DS, VLM, DL). The family argument is the part
    /// of the name before the first dash, and only ProductGuide is built from it. The unique-values
    /// column uses "code: text" entries separated by ';', such as "HP: High precision ±0.010°".
    /// </summary>
    private static IEnumerable<EncoderProduct> SeedProducts() =>
    [
        Product("VLP-100", "VLP",
            "Semi-modular absolute rotary encoder with a hollow shaft, for motion control axes.",
            "The VLP series reads a non-contact capacitive scale. The rotor and stator mount separately on the customer's shaft and housing.",
            "Absolute position at power-up;Hollow shaft;Non-contact, no wear;Low profile;Auto calibration",
            "HP: High precision ±0.010°;BIT: Resolution up to 19 bit;CL: Contactless",
            "Resolution;19 bit;Accuracy;±0.010°;Measurement range;Single turn;Maximum speed;4000 rpm",
            "Outer diameter;Ø 100 mm;Bore;Ø 60 mm;Height;7 mm;Weight;45 g;Mounting tolerance;±0.1 mm;Material;Aluminium, FR4",
            Electrical, Environmental),
        Product("VLP-140", "VLP",
            "Semi-modular absolute rotary encoder with a large hollow shaft, for gimbals and robot joints.",
            "The VLP-140 combines fine, medium and coarse channels into one absolute reading. It is calibrated on the axis with the evaluation software.",
            "Absolute position at power-up;Large hollow shaft;Non-contact, no wear;Three channels;Auto calibration;Shaft counter option",
            "HP: High precision ±0.008°;BIT: Resolution up to 20 bit;CL: Contactless",
            "Resolution;20 bit;Accuracy;±0.008°;Measurement range;Single turn with shaft counter;Maximum speed;3000 rpm",
            "Outer diameter;Ø 140 mm;Bore;Ø 100 mm;Height;7.5 mm;Weight;70 g;Mounting tolerance;±0.1 mm;Material;Aluminium, FR4",
            Electrical, Environmental),
        Product("VLP-170", "VLP",
            "Semi-modular absolute rotary encoder for large hollow shafts.",
            "The VLP-170 suits slow, precise axes such as antenna pedestals and telescopes.",
            "Absolute position at power-up;Large hollow shaft;Non-contact, no wear;Auto calibration",
            "HP: High precision ±0.006°;BIT: Resolution up to 21 bit;CL: Contactless",
            "Resolution;21 bit;Accuracy;±0.006°;Measurement range;Single turn;Maximum speed;2000 rpm",
            "Outer diameter;Ø 170 mm;Bore;Ø 130 mm;Height;8 mm;Weight;95 g;Mounting tolerance;±0.15 mm;Material;Aluminium, FR4",
            Electrical, Environmental),
        Product("DS-25", "DS",
            "Miniature absolute rotary encoder with a solid shaft.",
            "The DS series are complete encoders with their own bearing, ready to couple to a motor shaft.",
            "Absolute position at power-up;Own bearing;Small size;Factory aligned",
            "HP: High precision ±0.05°;BIT: Resolution up to 17 bit;CL: Contactless",
            "Resolution;17 bit;Accuracy;±0.05°;Measurement range;Single turn;Maximum speed;6000 rpm",
            "Outer diameter;Ø 25 mm;Shaft;Ø 4 mm;Height;20 mm;Weight;18 g;Starting torque;< 0.5 mNm;Material;Stainless steel",
            Electrical, Environmental),
        Product("DS-37", "DS",
            "Compact absolute rotary encoder with a solid shaft.",
            "The DS-37 has a sealed housing for harsh environments.",
            "Absolute position at power-up;Own bearing;Sealed housing",
            "HP: High precision ±0.03°;BIT: Resolution up to 18 bit;CL: Contactless",
            "Resolution;18 bit;Accuracy;±0.03°;Measurement range;Single turn;Maximum speed;6000 rpm",
            "Outer diameter;Ø 37 mm;Shaft;Ø 6 mm;Height;24 mm;Weight;40 g;Starting torque;< 1 mNm;Material;Stainless steel",
            Electrical, Environmental),
        Product("DS-90", "DS",
            "Absolute rotary encoder with a hollow shaft and its own bearing.",
            "The DS-90 mounts like a bearing and needs no alignment on the axis.",
            "Absolute position at power-up;Own bearing;Hollow shaft",
            "HP: High precision ±0.02°;BIT: Resolution up to 19 bit;CL: Contactless",
            "Resolution;19 bit;Accuracy;±0.02°;Measurement range;Single turn;Maximum speed;3000 rpm",
            "Outer diameter;Ø 90 mm;Bore;Ø 40 mm;Height;22 mm;Weight;160 g;Starting torque;< 5 mNm;Material;Aluminium",
            Electrical, Environmental),
        Product("VLM-60", "VLM",
            "Modular absolute rotary encoder for small hollow shafts.",
            "The VLM-60 has one fine and one coarse channel.",
            "Absolute position at power-up;Hollow shaft;Non-contact, no wear;Auto calibration",
            "HP: High precision ±0.02°;BIT: Resolution up to 18 bit;CL: Contactless",
            "Resolution;18 bit;Accuracy;±0.02°;Measurement range;Single turn;Maximum speed;5000 rpm",
            "Outer diameter;Ø 60 mm;Bore;Ø 25 mm;Height;6 mm;Weight;20 g;Mounting tolerance;±0.1 mm;Material;Aluminium, FR4",
            Electrical, Environmental),
        Product("DL-66", "DL",
            "Absolute rotary encoder delivered calibrated from the factory.",
            "The DL series is aligned and calibrated in production and needs no calibration on the axis.",
            "Absolute position at power-up;Factory calibrated;Hollow shaft",
            "HP: High precision ±0.015°;BIT: Resolution up to 19 bit;CL: Contactless",
            "Resolution;19 bit;Accuracy;±0.015°;Measurement range;Single turn;Maximum speed;3000 rpm",
            "Outer diameter;Ø 66 mm;Bore;Ø 30 mm;Height;12 mm;Weight;55 g;Material;Aluminium",
            Electrical, Environmental),
    ];
}
