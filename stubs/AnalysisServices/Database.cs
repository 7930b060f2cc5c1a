// Stand-in for the Analysis Services management library (AMO): database, data sources, data source views,
// roles and permissions. Public property names are the ASSL element names (see AsslSerializer).
using System.Data;

namespace Microsoft.AnalysisServices
{
    public class Database : ProcessableMajorObject
    {
        private CubeCollection cubes;
        private DimensionCollection dimensions;
        private DataSourceCollection dataSources;
        private DataSourceViewCollection dataSourceViews;
        private RoleCollection roles;
        private DatabasePermissionCollection databasePermissions;

        public Database()
        {
            cubes = new CubeCollection(this);
            dimensions = new DimensionCollection(this);
            dataSources = new DataSourceCollection(this);
            dataSourceViews = new DataSourceViewCollection(this);
            roles = new RoleCollection(this);
            databasePermissions = new DatabasePermissionCollection(this);
        }

        public string Collation { get; set; }

        public DimensionCollection Dimensions
        {
            get { return dimensions; }
        }

        public CubeCollection Cubes
        {
            get { return cubes; }
        }

        public DataSourceCollection DataSources
        {
            get { return dataSources; }
        }

        public DataSourceViewCollection DataSourceViews
        {
            get { return dataSourceViews; }
        }

        public RoleCollection Roles
        {
            get { return roles; }
        }

        public DatabasePermissionCollection DatabasePermissions
        {
            get { return databasePermissions; }
        }
    }

    public class DatabaseCollection : NamedComponentCollection<Database>
    {
        internal DatabaseCollection(Server owner)
            : base(owner, "Database")
        {
        }

        // A database is looked up by ID, and by name where no ID matches.
        public new Database this[string id]
        {
            // Unlike AMO, whose string indexer on a collection looks items up by ID only, this
            // stub falls back to a lookup by name. Code that passes a database name can therefore
            // find the database here but not in the real library.
            get { return Find(id) ?? GetByName(id); }
        }

        public new bool Contains(string id)
        {
            // AMO's Contains(string) checks IDs only. This stub also returns true when only a name
            // matches.
            return Find(id) != null || FindByName(id) != null;
        }
    }

    public abstract class DataSource : MajorObject
    {
        public string ConnectionString { get; set; }
    }

    public class RelationalDataSource : DataSource
    {
    }

    public class DataSourceCollection : NamedComponentCollection<DataSource>
    {
        internal DataSourceCollection(Database owner)
            : base(owner, "DataSource")
        {
        }
    }

    public class DataSourceView : MajorObject
    {
        public string DataSourceID { get; set; }

        public DataSet Schema { get; set; }
    }

    public class DataSourceViewCollection : NamedComponentCollection<DataSourceView>
    {
        internal DataSourceViewCollection(Database owner)
            : base(owner, "DataSourceView")
        {
        }
    }

    public class Role : MajorObject
    {
        private RoleMemberCollection members;

        public Role()
        {
            members = new RoleMemberCollection(this);
        }

        public RoleMemberCollection Members
        {
            get { return members; }
        }
    }

    public class RoleCollection : NamedComponentCollection<Role>
    {
        internal RoleCollection(Database owner)
            : base(owner, "Role")
        {
        }

        public Role Add(string name)
        {
            Role role = new Role();
            role.Name = name;
            Add(role);
            return role;
        }
    }

    public class RoleMember : ModelComponent
    {
        public RoleMember()
        {
        }

        public RoleMember(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    public class RoleMemberCollection : ModelComponentCollection<RoleMember>
    {
        internal RoleMemberCollection(Role owner)
            : base(owner, "Member")
        {
        }
    }

    public abstract class Permission : MajorObject
    {
        public string RoleID { get; set; }

        public ReadAccess Read { get; set; }

        public ReadDefinitionAccess ReadDefinition { get; set; }
    }

    public class DatabasePermission : Permission
    {
        public bool Administer { get; set; }
    }

    public class DatabasePermissionCollection : NamedComponentCollection<DatabasePermission>
    {
        internal DatabasePermissionCollection(Database owner)
            : base(owner, "DatabasePermission")
        {
        }

        public DatabasePermission Add(string roleId)
        {
            DatabasePermission permission = new DatabasePermission();
            permission.RoleID = roleId;
            permission.Name = NewID("DatabasePermission");
            Add(permission);
            return permission;
        }
    }

    public class CubePermission : Permission
    {
    }

    public class CubePermissionCollection : NamedComponentCollection<CubePermission>
    {
        internal CubePermissionCollection(Cube owner)
            : base(owner, "CubePermission")
        {
        }

        public CubePermission Add(string roleId)
        {
            CubePermission permission = new CubePermission();
            permission.RoleID = roleId;
            permission.Name = NewID("CubePermission");
            Add(permission);
            return permission;
        }
    }

    public class Annotation : ModelComponent
    {
        public string Name { get; set; }

        /// <summary>
        /// AMO types Annotation.Value as an XmlNode, but this stub keeps a plain string.
        /// </summary>
        public string Value { get; set; }
    }

    public class AnnotationCollection : ModelComponentCollection<Annotation>
    {
        internal AnnotationCollection(ModelComponent owner)
            : base(owner, "Annotation")
        {
        }

        public Annotation Add(string name, string value)
        {
            Annotation annotation = new Annotation();
            annotation.Name = name;
            annotation.Value = value;
            Add(annotation);
            return annotation;
        }
    }
}
