/*
 * Plain settings record: an ID, display name and order, a string value and an integer version.
 */
namespace BusinessLogicLayer.DB
{
    public class DB_GeneralParam
    {
        public int ID { get; set; }
        public string DisplayName { get; set; }
        public int DisplayOrder { get; set; }
        public string Value { get; set; }
        public int Version { get; set; }
    }
}
