/*
 * Turns a list of Category or Department objects into tab-separated text in a MemoryStream: one
 * header row of quoted column names, then one row per item. Both ExportToStream overloads share
 * GenerateHeader and the table name given to the constructor. Each item type has its own row
 * builder that writes its fields in the header's order. The column names are the ones
 * CategoryImportHelper looks up, and that importer matches columns by name rather than by
 * position.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Torvalio.Domain.Products;
using Torvalio.Shared.Utilities;

namespace Torvalio.Domain.ImportExport
{
    public class CategoryExportHelper
    {
        /// <summary>
        /// Prefix of the first column name: the header writes it followed by "id", so a value of
        /// "category" gives the column "categoryid", the name the importer reads category IDs from.
        /// </summary>
        private string _tableName;

        private string GenerateHeader()
        {
            // Builds one line of 19 tab-separated column names, each in double quotes. Both row
            // builders must keep this same column order, because in the output a value belongs to
            // a header only by its position.
            return "\"" +
                _tableName + "id\"" +
                "\t" +
                "\"parentid\"" +
                "\t" +
                "\"rootid\"" +
                "\t" +
                "\"name\"" +
                "\t" +
                "\"description\"" +
                "\t" +
                "\"image\"" +
                "\t" +
                "\"imagealt\"" +
                "\t" +
                "\"imagetitle\"" +
                "\t" +
                "\"isenabled\"" +
                "\t" +
                "\"metakeyword\"" +
                "\t" +
                "\"metadescription\"" +
                "\t" +
                "\"other1\"" +
                "\t" +
                "\"other2\"" +
                "\t" +
                "\"other3\"" +
                "\t" +
                "\"other4\"" +
                "\t" +
                "\"other5\"" +
                "\t" +
                "\"isanchor\"" +
                "\t" +
                "\"isshownewarrival\"" +
                "\t" +
                "\"newarrivalamount\"";
        }

        /// <summary>
        /// Writes the category's values as they are, without quotes, in header order, and the
        /// "image" column carries ImageFile. A null string property comes out as an empty field,
        /// because C# concatenation treats null as empty. Booleans go through
        /// ConvertUtilities.ToString, which the importer reads back with
        /// ConvertUtilities.ToBoolean.
        /// </summary>
        private string GenerateCategoryDetail( Category category )
        {
            string categoryID = category.CategoryID;
            string description = category.Description;
            string imageAlt = category.ImageAlt;
            string imageFile = category.ImageFile;
            string imageTitle = category.ImageTitle;
            string isAnchor = ConvertUtilities.ToString( category.IsAnchor );
            string isEnabled = ConvertUtilities.ToString( category.IsEnabled );
            string isShowNewArrival = ConvertUtilities.ToString( category.IsShowNewArrival );
            string metaDescription = category.MetaDescription;
            string metaKeyword = category.MetaKeyword;
            string name = category.Name;
            string newArrivalAmount = category.NewArrivalAmount.ToString();
            string other1 = category.Other1;
            string other2 = category.Other2;
            string other3 = category.Other3;
            string other4 = category.Other4;
            string other5 = category.Other5;
            string parentCategoryID = category.ParentCategoryID;
            string rootID = category.RootID;
            return categoryID + "\t" +
                parentCategoryID + "\t" +
                rootID + "\t" +
                name + "\t" +
                description + "\t" +
                imageFile + "\t" +
                imageAlt + "\t" +
                imageTitle + "\t" +
                isEnabled + "\t" +
                metaKeyword + "\t" +
                metaDescription + "\t" +
                other1 + "\t" +
                other2 + "\t" +
                other3 + "\t" +
                other4 + "\t" +
                other5 + "\t" +
                isAnchor + "\t" +
                isShowNewArrival + "\t" +
                newArrivalAmount;
        }

        /// <summary>
        /// Same layout as GenerateCategoryDetail, with the department's ID and parent ID in the
        /// first two columns. Keep both builders in step with GenerateHeader.
        /// </summary>
        private string GenerateDepartmentDetail( Department department )
        {
            string departmentID = department.DepartmentID;
            string description = department.Description;
            string imageAlt = department.ImageAlt;
            string imageFile = department.ImageFile;
            string imageTitle = department.ImageTitle;
            string isAnchor = ConvertUtilities.ToString( department.IsAnchor );
            string isEnabled = ConvertUtilities.ToString( department.IsEnabled );
            string isShowNewArrival = ConvertUtilities.ToString( department.IsShowNewArrival );
            string metaDescription = department.MetaDescription;
            string metaKeyword = department.MetaKeyword;
            string name = department.Name;
            string newArrivalAmount = department.NewArrivalAmount.ToString();
            string other1 = department.Other1;
            string other2 = department.Other2;
            string other3 = department.Other3;
            string other4 = department.Other4;
            string other5 = department.Other5;
            string parentDepartmentID = department.ParentDepartmentID;
            string rootID = department.RootID;
            return departmentID + "\t" +
                parentDepartmentID + "\t" +
                rootID + "\t" +
                name + "\t" +
                description + "\t" +
                imageFile + "\t" +
                imageAlt + "\t" +
                imageTitle + "\t" +
                isEnabled + "\t" +
                metaKeyword + "\t" +
                metaDescription + "\t" +
                other1 + "\t" +
                other2 + "\t" +
                other3 + "\t" +
                other4 + "\t" +
                other5 + "\t" +
                isAnchor + "\t" +
                isShowNewArrival + "\t" +
                newArrivalAmount;
        }

        #region Public Methods

        /// <summary>
        /// The table name is used only to build the header's first column name.
        /// </summary>
        public CategoryExportHelper( string tableName )
        {
            _tableName = tableName;
        }

        /// <summary>
        /// Flushes the writer but never disposes it, so the returned MemoryStream stays open. The
        /// stream's position is left at the end of the written data, so a caller must rewind before
        /// reading. An empty list writes neither header nor rows.
        /// </summary>
        public MemoryStream ExportToStream( IList<Category> categoryList )
        {
            MemoryStream ms = new MemoryStream();
            // UTF-16 output lets the importer, which checks for a Unicode byte order mark, choose
            // the matching encoding when it reads the file back.
            StreamWriter sw = new StreamWriter( ms, Encoding.Unicode );

            if (categoryList.Count > 0)
            {
                sw.WriteLine( GenerateHeader() );

                string tempCategoryDetail;

                foreach (Category category in categoryList)
                {
                    tempCategoryDetail = GenerateCategoryDetail( category );

                    sw.WriteLine( tempCategoryDetail );
                }
            }

            // Pushes the buffered text into the stream. Because the writer is never closed, the
            // caller would otherwise get a partial or empty stream.
            sw.Flush();
            return ms;
        }

        /// <summary>
        /// Department counterpart of the category overload, with the same encoding, the same
        /// empty-list behavior and the same final stream position.
        /// </summary>
        public MemoryStream ExportToStream( IList<Department> departmentList )
        {
            MemoryStream ms = new MemoryStream();
            StreamWriter sw = new StreamWriter( ms, Encoding.Unicode );

            if (departmentList.Count > 0)
            {
                sw.WriteLine( GenerateHeader() );

                string tempDepartmentDetail;

                foreach (Department department in departmentList)
                {
                    tempDepartmentDetail = GenerateDepartmentDetail( department );
                    sw.WriteLine( tempDepartmentDetail );
                }
            }

            sw.Flush();
            return ms;
        }
        #endregion
    }
}
