/*
 * Wraps every database call in a stored-procedure call through Dapper, opening a fresh
 * SqlConnection each time from a connection string read once from application configuration.
 * Query, QuerySingleOrDefault, Execute and ExecuteScalar all pass caller parameters through
 * NormalizeParameters first, so a bare scalar becomes one named parameter while objects pass
 * through unchanged. The domain methods build on these: the CAT and master lookups feed
 * GetAllParamsForCatId, which resolves the CAT to master to family chain and then merges the three
 * parameter levels in GetAllParamsForCAT. UpdateCat and UpdateMaster write a record and then a
 * change-log row on the same connection, recording the current user and machine name.
 */
using Dapper;
using Microsoft.Data.SqlClient;
using System.Configuration;
using System.Data;

namespace BusinessLogicLayer.DB
{
    /// <summary>
	/// The database access mode.
	/// </summary>
	public enum DatabaseAccessMode
	{
		Production = 0,
		RnD = 1,
		DatabaseMaintenance = 2
	}

    public sealed class DataAccess
    {
        /// <summary>
        /// Evaluated when a DataAccess is constructed, so a missing EE_DB_SQL entry makes the
        /// constructor throw rather than the first query.
        /// </summary>
        private readonly string connectionString =
            ConfigurationManager.ConnectionStrings["EE_DB_SQL"]?.ConnectionString
            ?? throw new InvalidOperationException("Missing connection string 'EE_DB_SQL' in App.config of the STARTUP project (EXE).");

        /// <summary>
        /// Returns an unopened connection; every caller opens it and disposes it with using, so no
        /// connection is shared between calls.
        /// </summary>
        private SqlConnection CreateConnection()
            => new SqlConnection(connectionString);

        /// <summary>
        /// Converts primitive parameters to DynamicParameters, because SPs commonly expect @Param1.
        /// Keeps compatibility with existing SP definitions.
        /// </summary>
        private static object? NormalizeParameters(object? parameters, string singleParamName)
        {
            // Null is passed on so Dapper sends no parameters, which is how GetFullData calls
            // parameterless procedures.
            if (parameters is null)
                return null;

            // If caller passed DynamicParameters, keep it as-is.
            if (parameters is DynamicParameters)
                return parameters;

            // If it's a primitive (int/string), assume a single parameter named @Param1.
            var t = parameters.GetType();
            // Any single value here binds as one parameter; for example Query<int>(sp, 42) yields
            // @Param1 = 42, while an anonymous object such as new { Param1 = 5, Param2 = 7 } is
            // returned unchanged and singleParamName is ignored.
            bool isPrimitive =
                t.IsPrimitive ||
                parameters is string ||
                parameters is decimal ||
                parameters is DateTime ||
                parameters is DateTimeOffset ||
                parameters is Guid ||
                parameters is TimeSpan;

            if (!isPrimitive)
                return parameters;

            var dp = new DynamicParameters();
            dp.Add(singleParamName, parameters);
            return dp;
        }

        /// <summary>
        /// Dapper buffers the rows, so the list stays usable after the connection is disposed at
        /// the end of the method; no rows gives an empty list, not null.
        /// </summary>
        public List<T> Query<T>(string storedProcedure, object? parameters = null, string singleParamName = "Param1")
        {
            using var conn = CreateConnection();
            conn.Open();

            object? normalized = NormalizeParameters(parameters, singleParamName);

            return conn.Query<T>(storedProcedure, normalized, commandType: CommandType.StoredProcedure).AsList();
        }

        public List<T> Query<T>(string storedProcedure, string singleParamName, object value)
            => Query<T>(storedProcedure, parameters: value, singleParamName: singleParamName);

        /// <summary>
        /// Dapper returns default(T) when no row comes back and throws when more than one does.
        /// </summary>
        public T? QuerySingleOrDefault<T>(string storedProcedure, object? parameters = null, string singleParamName = "Param1")
        {
            using var conn = CreateConnection();
            conn.Open();

            object? normalized = NormalizeParameters(parameters, singleParamName);

            return conn.QuerySingleOrDefault<T>(storedProcedure, normalized, commandType: CommandType.StoredProcedure);
        }

        public int Execute(string storedProcedure, object? parameters = null, string singleParamName = "Param1")
        {
            using var conn = CreateConnection();
            conn.Open();

            object? normalized = NormalizeParameters(parameters, singleParamName);

            return conn.Execute(storedProcedure, normalized, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Returns the first column of the first row converted to TResult; StartLogging and
        /// AddtNewFw read their int results this way.
        /// </summary>
        public TResult? ExecuteScalar<TResult>(string storedProcedure, object? parameters = null, string singleParamName = "Param1")
        {
            using var conn = CreateConnection();
            conn.Open();

            object? normalized = NormalizeParameters(parameters, singleParamName);

            return conn.ExecuteScalar<TResult>(storedProcedure, normalized, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Generic fetch-all: returns all existing DB data for a table via its _GetAll SP.
        /// </summary>
        public List<T> GetFullData<T>(string spName)
            => Query<T>(spName, parameters: null);

        public List<T> GetFullDataByParam<T>(string spName, object parameters)
            => Query<T>(spName, parameters: parameters);

        /// <summary>
        /// Specific convenience for FW list (structure-adjusted SP).
        /// </summary>
        public List<DB_FW> GetFirmwares()
            => Query<DB_FW>("dbo.spFirmware_GetAll");

        /// <summary>
        /// Production uses the active-only procedure; RnD and DatabaseMaintenance both use the
        /// not-obsolete procedure.
        /// </summary>
        public List<DB_CAT> GetCatsByFw(int fwId, DatabaseAccessMode mode)
        {
            // Compatible defaults: Production => "Active", RnD/Maintenance => "NotObsolete"
            var sp = mode == DatabaseAccessMode.Production
                ? "dbo.spCAT_GetByFwActive"
                : "dbo.spCAT_GetByFwNotObs";

            // The anonymous object binds as @ParamF; the "Param1" argument has no effect because
            // the value is not a single scalar.
            return Query<DB_CAT>(sp, parameters: new { ParamF = fwId }, singleParamName: "Param1");
        }

        public List<DB_Paka> GetPakaBySerialNumber(int serialNumber)
            => Query<DB_Paka>("dbo.spSN_GetData", new { Param1 = serialNumber }, "Param1");

        /// <summary>
        /// Throws instead of returning null when the ID has no row; when several rows match, the
        /// first is used.
        /// </summary>
        public DB_CAT GetCatById(int catId)
        {
            var list = Query<DB_CAT>("dbo.spCAT_GetByID", new { Param1 = catId }, "Param1");
            if (list.Count == 0) throw new InvalidOperationException($"CAT ID={catId} not found.");
            return list[0];
        }

        public DB_Master GetMasterById(int masterId)
        {
            var list = Query<DB_Master>("dbo.spMaster_GetByID", new { Param1 = masterId }, "Param1");
            if (list.Count == 0) throw new InvalidOperationException($"Master ID={masterId} not found.");
            return list[0];
        }

        /// <summary>
        /// Combine parameters from CAT + Master + Family (general params) and sort by each table DisplayOrder.
        /// Output: list of (DisplayName, Value).
        /// </summary>
        public List<KeyValuePair<string, object>> GetAllParamsForCAT(int catId, int masterId, int familyId, out int dbParamVersion)
        {
            dbParamVersion = default;

            // A full param set: merge by ParameterID; keep display name from CAT (preferred), else Master, else Family.
            var catParams = Query<DB_GeneralParam>("dbo.spCAT_GetParamNotObs", new { ParamF = catId }, "Param1");
            var masterParams = Query<DB_GeneralParam>("dbo.spMaster_GetParamNotObs", new { ParamF = masterId }, "Param1");
            var familyParams = Query<DB_GeneralParam>("dbo.spFamily_GetParamNotObs", new { ParamF = familyId }, "Param1");

            // Each level's version comes from its first row and is 0 when that level has no rows.
            int catVersion = catParams.Count < 1 ? 0 : catParams[0].Version;
            int masterVersion = masterParams.Count < 1 ? 0 : masterParams[0].Version;
            int famVersion = familyParams.Count < 1 ? 0 : familyParams[0].Version;
            // Packs the three versions by decimal position: family 2, master 5, CAT 7 gives 2 *
            // 1000000 + 5 * 1000 + 7 = 2005007.
            dbParamVersion = (famVersion * 1000000) + (masterVersion * 1000) + catVersion;

            // Keyed by parameter ID so each parameter ends with one entry; the stored DisplayOrder
            // is the one from whichever level wrote the entry last.
            var map = new Dictionary<int, (int DisplayOrder, string DisplayName, object? Value)>();

            // Precedence with single-value-per-param:
            // 1) Family (lowest within these final parameters)
            // 2) Master (overrides Family)
            // 3) CAT (highest, overrides both)
            void AddOrUpdate(List<DB_GeneralParam> table)
            {
				foreach (var p in table)
				{
					// A missing display name falls back to Param_ plus the ID, e.g. Param_12, and
					// a null value becomes an empty string, so the returned pairs never carry null
					// values.
					string name = p.DisplayName ?? $"Param_{p.ID}";

					// Last one wins => overwrite whatever was there before
					map[p.ID] = (p.DisplayOrder, name, p.Value ?? "");
				}
			}

            // For a parameter ID 12 present in all three lists, the family entry is written first,
            // replaced by the master one and then by the CAT one, so only the CAT value and its
            // DisplayOrder remain.
            AddOrUpdate(familyParams); // lowest precedence
			AddOrUpdate(masterParams); // overrides family
			AddOrUpdate(catParams);    // final options, overrides master and family when same ID

			// Sort by each subtable's DisplayOrder (from General store), while each ID has exactly 1 value.
			return map.Values
                .OrderBy(x => x.DisplayOrder)
                .Select(x => new KeyValuePair<string, object>(x.DisplayName, x.Value))
                .ToList();
        }

        /// <summary>
        /// Either lookup throws InvalidOperationException when its ID has no row.
        /// </summary>
        public List<KeyValuePair<string, object>> GetAllParamsForCatId(int catId, out int masterId, out int familyId, out int dbParamVersion)
        {
            var cat = GetCatById(catId);
            masterId = cat.Master_ID;

            var master = GetMasterById(masterId);
            familyId = master.Family_ID;

            return GetAllParamsForCAT(catId, masterId, familyId, out dbParamVersion);
        }

        public bool UpdateParamByID(List<(int ParamID, string Value)> newParams)
        {
            // A null or empty list counts as success and opens no connection.
            if (newParams is null || newParams.Count == 0)
                return true;

            // SP contract (recommended): spFamilyParams_UpdateByID(@ID INT, @Value NVARCHAR(255), @Success INT OUTPUT)
            var rows = newParams.Select(p =>
            {
                // One DynamicParameters per row, kept in rows so that each Success output can be
                // read back after the call; Value is declared with size 255.
                var dp = new DynamicParameters();
                dp.Add("ID", p.ParamID);
                dp.Add("Value", p.Value, size: 255);
                dp.Add("Success", dbType: DbType.Int32, direction: ParameterDirection.Output);
                return dp;
            }).ToList();

            using var conn = CreateConnection();
            conn.Open();

            // Passing a list makes Dapper run the procedure once per element on this connection
            // and fill each element's Success output. Every row runs before any result is checked,
            // and no transaction encloses them.
            conn.Execute("dbo.spFamilyParams_UpdateByID", rows, commandType: CommandType.StoredProcedure);

            foreach (var r in rows)
            {
                // Any row whose Success is not 1 makes the whole call return false, while the
                // other rows have already been applied.
                int success = r.Get<int>("Success");
                if (success != 1) return false;
            }

            return true;
        }

        public int FindCAT(string catName, string firmwareVersion)
        {
            // Blank input returns 0 without a query; 0 also means no match, and with several
            // matches the first row's ID is returned.
            if (string.IsNullOrWhiteSpace(catName) || string.IsNullOrWhiteSpace(firmwareVersion))
                return 0;

            var rows = Query<DB_CAT>("dbo.spCAT_FindNameFw", parameters: new { Param1 = catName, Param2 = firmwareVersion }, singleParamName: "Param1");
            return rows.Count > 0 ? rows[0].ID : 0;
        }

        public int FindCatFamilyId(uint catId)
        {
            var rows = Query<int>("dbo.spCAT_FindFam", "Param1", (int)catId);
            return rows.Count > 0 ? rows[0] : 0;
        }

        public int FindMasterFamilyId(int masterId)
        {
            var rows = Query<int>("dbo.spMaster_FindFam", "Param1", masterId);
            return rows.Count > 0 ? rows[0] : 0;
        }

        public int GetFamilyParam(int famId, int parameterId)
        {
            // Returns the first integer of the first row, or 0 when the procedure yields nothing,
            // so a stored 0 and a missing parameter look the same.
            var rows = Query<int>("dbo.spFamily_GetSpecParam", parameters: new { Param1 = famId, Param2 = parameterId }, singleParamName: "Param1");
            return rows.Count > 0 ? rows[0] : 0;
        }

        public int GetCatParam(int catId, int parameterId)
        {
            var rows = Query<int>("dbo.spCAT_GetSpecParam", parameters: new { Param1 = catId, Param2 = parameterId }, singleParamName: "Param1");
            return rows.Count > 0 ? rows[0] : 0;
        }

        public void UpdateCat(DB_CAT changedCat, int logParentRow, string description)
        {
            // Update CAT + log to spChanges_Insert (companion SP)
            using var conn = CreateConnection();
            conn.Open();

            // The update and the change-log insert share one connection but no transaction; the
            // log row is written only if this update returns without throwing. Every public
            // property of changedCat is sent as a procedure parameter of the same name.
            conn.Execute("dbo.spCAT_UpdateByID", changedCat, commandType: CommandType.StoredProcedure);

            // BeforeValue stays empty and AfterValue joins name, display name, ID and status with
            // commas, e.g. "C1, Cat One, 42, 3".
            conn.Execute("dbo.spChanges_Insert", new
            {
                DateTime = DateTime.Now,
                Src_TableName = "CAT",
                Src_Record_ID = changedCat.ID,
                Description = description,
                UserName = Environment.UserName,
                BeforeValue = "",
                AfterValue = $"{changedCat.Name}, {changedCat.DisplayName}, {changedCat.ID}, {changedCat.Status_ID}",
                Operation = "Insert",
                SQL = "dbo.spCAT_Insert",
                ParentRow = logParentRow,
                IsUserRow = true,
                MachineName = Environment.MachineName
            }, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Uses the same update-then-log sequence as UpdateCat, against the Master table.
        /// </summary>
        public void UpdateMaster(DB_Master changedMaster, int logParentRow, string description)
        {
            using var conn = CreateConnection();
            conn.Open();

            conn.Execute("dbo.spMaster_UpdateByID", changedMaster, commandType: CommandType.StoredProcedure);

            conn.Execute("dbo.spChanges_Insert", new
            {
                DateTime = DateTime.Now,
                Src_TableName = "Master",
                Src_Record_ID = changedMaster.ID,
                Description = description,
                UserName = Environment.UserName,
                BeforeValue = "",
                AfterValue = $"{changedMaster.Name}, {changedMaster.DisplayName}, {changedMaster.ID}, {changedMaster.Status_ID}",
                Operation = "Insert",
                SQL = "dbo.spMaster_UpdateByID",
                ParentRow = logParentRow,
                IsUserRow = true,
                MachineName = Environment.MachineName
            }, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Writes a log entry marked as a non-user row, with user and machine names taken from the
        /// running process, and returns the procedure's scalar result as an int.
        /// </summary>
        public int StartLogging(int srcRecordId, string description, string tableName)
        {
            // SP: spChanges_StartLogID(...) returns ID
            return ExecuteScalar<int>("dbo.spChanges_StartLogID", new
            {
                DateTime = DateTime.Now,
                Src_TableName = tableName,
                Src_Record_ID = srcRecordId,
                Description = description,
                UserName = Environment.UserName,
                Operation = "Log",
                IsUserRow = false,
                MachineName = Environment.MachineName
            }, "Param1");
        }

        /// <summary>
        /// Each public property of newFw becomes a procedure parameter; the procedure's scalar
        /// result is returned as an int.
        /// </summary>
        public int AddtNewFw(DB_FW_Insert newFw)
        {
            // SP: spFirmware_AddFw
            return ExecuteScalar<int>("dbo.spFirmware_AddFw", parameters: newFw, singleParamName: "Param1");
        }

        public int FindExistingMaster(string master, DB_Family family)
        {
            // Unlike the other Find methods this returns -1, not 0, when no master matches; family
            // must not be null because its ID is read here.
            var rows = Query<int>("spMaster_GetByNameFm", parameters: new { Param1 = master, Param2 = family.ID }, singleParamName: "Param1");
            return rows.Count > 0 ? rows[0] : -1;
        }
    }
}
