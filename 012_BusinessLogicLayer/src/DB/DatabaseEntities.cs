/*
 * Declares the row classes that Dapper fills by matching column names to property names, and that
 * DataAccess also passes as procedure parameters. They mirror the catalog chain of firmware,
 * family, master and CAT, the per-level parameter tables, and the data looked up by serial number.
 */
namespace BusinessLogicLayer.DB
{
    // This file is used to give us the model of the data (each table from our new SQL DB).
    public class DB_CAT
    {
        public int     ID          { get; set; }
        public string  Name        { get; set; }
        public string  DisplayName { get; set; }
        public int     Master_ID   { get; set; }
        public bool    IsSpecial   { get; set; }
        public int     Status_ID   { get; set; }
    }

    /// <summary>
    /// CAT-level parameter rows; the Family and Master variants below share the same Parameter_ID,
    /// Value and Version layout.
    /// </summary>
    public class DB_CATParams
    {
        public int CAT_ID       { get; set; }
        public int Parameter_ID { get; set; }
        public string  Value    { get; set; }
        public int Version      { get; set; }
    }

    public class DB_Family
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public int Firmware_ID { get; set; }
        public int Status_ID { get; set; }
    }

    public class DB_FamilyParams
    {
        public int Family_ID { get; set; }
        public int Parameter_ID { get; set; }
        public string Value { get; set; }
        public int Version { get; set; }
    }

    public class DB_FW
    {
        public int ID { get; set; }
        public double FW { get; set; }
        public int Status_ID { get; set; }
        public string DisplayName { get; set; }
    }

    public class DB_Change_Status
    {
        public int ID { get; set; }
        public int Status_ID { get; set; }
        public int PrevStatus_ID { get; set; }
    }

    /// <summary>
    /// Property names become the parameter names of spFirmware_AddFw through AddtNewFw, so renaming
    /// one changes what the procedure receives.
    /// </summary>
    public class DB_FW_Insert
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public double FW { get; set; }
        public int Status_ID { get; set; }
    }

    public class DB_FW_Status
    {
        public int ID { get; set; }
        public int Status_ID { get; set; }
    }

    /// <summary>
    /// Family_ID is the link GetAllParamsForCatId follows from a master to its family.
    /// </summary>
    public class DB_Master
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public int Family_ID { get; set; }
        public int Status_ID { get; set; }
    }

    public class DB_MasterParams
    {
        public int Master_ID { get; set; }
        public int Parameter_ID { get; set; }
        public string Value { get; set; }
        public int Version { get; set; }
    }

    /// <summary>
    /// Row shape returned by GetPakaBySerialNumber, combining firmware and CAT fields; FW is text
    /// here, unlike the double in DB_FW.
    /// </summary>
    public class DB_Paka
    {
        public int Paka_ID { get; set; }
        public string Paka_Name { get; set; }
        public string FW { get; set; }
        public int FW_ID { get; set; }
        public int FW_Minor { get; set; }
        public int CAT_ID { get; set; }
        public string CAT_Name { get; set; }
    }

    public class DB_Paka_Data
    {
        public int Paka_ID { get; set; }
        public string Paka_Name { get; set; }
        public int FW_ID { get; set; }
        public int FW_Minor { get; set; }
        public int CAT_ID { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
