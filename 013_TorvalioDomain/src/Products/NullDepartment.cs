/*
 * Null-object Department returned by Department.Null. It is one shared instance with Culture.Null,
 * and its IsNull returns true.
 */
namespace Torvalio.Domain.Products
{
    public class NullDepartment : Department
    {
        // Singleton
        private NullDepartment() : base( Culture.Null ) { }

        //  Singleton pattern
        private static Department _instance = new NullDepartment();

        public static Department Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
