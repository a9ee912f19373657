// Stand-in: Syncfusion.Blazor.Data.Query, QueryModel (Query.Queries) and WhereFilter (replace the
// vendor's query builder). A query holds where clauses, sort, skip and take for DataManager.
namespace Syncfusion.Blazor.Data
{
    public partial class Query
    {
        public QueryModel Queries { get; set; } = new QueryModel();

        /// <summary>Number of records to take (0 = all).</summary>
        public int TakeValue
        {
            get => Queries.Take;
            set => Queries.Take = value;
        }

        /// <summary>Number of records to skip.</summary>
        public int SkipValue
        {
            get => Queries.Skip;
            set => Queries.Skip = value;
        }

        /// <summary>When set, DataManager returns a DataResult with the total count.</summary>
        public bool IsCountRequired
        {
            get => Queries.IsCountRequired;
            set => Queries.IsCountRequired = value;
        }

        public Query Where(WhereFilter predicate)
        {
            Queries.Where.Add(predicate);
            return this;
        }

        public Query Where(List<WhereFilter> predicates)
        {
            Queries.Where.AddRange(predicates);
            return this;
        }

        public Query Where(string fieldName, string @operator, object value, bool ignoreCase = false, bool ignoreAccent = false)
        {
            return Where(new WhereFilter { Field = fieldName, Operator = @operator, value = value, IgnoreCase = ignoreCase, IgnoreAccent = ignoreAccent });
        }

        public Query Sort(string fieldName, string direction = "Ascending")
        {
            Queries.Sorted.Add(new Sort { Name = fieldName, Direction = direction });
            return this;
        }

        public Query Take(int count)
        {
            Queries.Take = count;
            return this;
        }

        public Query Skip(int count)
        {
            Queries.Skip = count;
            return this;
        }

        public Query Clone()
        {
            return new Query
            {
                Queries = new QueryModel
                {
                    Where = new List<WhereFilter>(Queries.Where),
                    Sorted = new List<Sort>(Queries.Sorted),
                    Take = Queries.Take,
                    Skip = Queries.Skip,
                    IsCountRequired = Queries.IsCountRequired,
                },
            };
        }
    }

    public partial class QueryModel
    {
        public List<WhereFilter> Where { get; set; } = new List<WhereFilter>();

        public List<Sort> Sorted { get; set; } = new List<Sort>();

        public int Take { get; set; }

        public int Skip { get; set; }

        public bool IsCountRequired { get; set; }
    }

    public partial class Sort
    {
        public string Name { get; set; }

        /// <summary>"Ascending" or "Descending".</summary>
        public string Direction { get; set; }
    }

    /// <summary>
    /// A where clause: Field, Operator ("equal(s)", "notequal", "contains", "startswith",
    /// "endswith", "greaterthan", "lessthan"...), value and IgnoreCase; or, with IsComplex, a
    /// Condition ("and"/"or") over child predicates.
    /// </summary>
    public partial class WhereFilter
    {
        public string Field { get; set; }

        public string Operator { get; set; }

        public object value { get; set; }

        public bool IgnoreCase { get; set; }

        public bool IgnoreAccent { get; set; }

        public bool IsComplex { get; set; }

        public string Condition { get; set; }

        public List<WhereFilter> predicates { get; set; } = new List<WhereFilter>();

        public static WhereFilter And(List<WhereFilter> predicates) => new WhereFilter { IsComplex = true, Condition = "and", predicates = predicates };

        public static WhereFilter Or(List<WhereFilter> predicates) => new WhereFilter { IsComplex = true, Condition = "or", predicates = predicates };
    }
}
