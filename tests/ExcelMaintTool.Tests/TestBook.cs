/*
 * Builds each package part as XML text keyed by its entry name, then zips the parts into a new,
 * uniquely named file in the temp folder. It returns that file's path for the caller to delete.
 * Every part gets the same UTF-8 declaration in front. The calculation chain appears in three
 * places: the content types, the workbook relationships and its own part. All three are added only
 * when isCalcChain is true, so the package never points at a part it lacks. The assembly attribute
 * runs tests one at a time, since two test classes snapshot, change and restore the same license
 * registry key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ExcelMaintTool.Tests
{
    /// <summary>
    /// Writes the small workbook the tests work on, part by part as Excel lays it out. Data: A1..A3
    /// values, B1 SUM(A1:A3), B2 $A2*LOG10(A$2) as the master of a shared formula over B2:C3 that C3
    /// shares, validations C1 (list) and C2 (whole, between 1 and 10). Calc: A1 Data!A1+1, B1 TODAY(),
    /// C1 a sum of two references into external book [1], and an x14 validation on D1 (whole, greater
    /// than Data!$A$1). Names: OldRef #REF!, Hidden1 (hidden) Calc!$B$1, Prices Data!$A$1:$A$3. The
    /// workbook points at the external link by an absolute target, as some other writers do. The
    /// calculation chain is optional.
    /// </summary>
    static class TestBook
    {
        /// <summary>
        /// Namespaces of the main spreadsheet schema and of relationships.
        /// </summary>
        private const string MAIN = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        private const string REL = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        /// <summary>
        /// Ends in a dot; each Override appends a suffix such as worksheet+xml to complete its
        /// content type.
        /// </summary>
        private const string TYPE = "application/vnd.openxmlformats-officedocument.spreadsheetml.";

        public static string Create(bool isCalcChain = true)
        {
            // Dictionary keys are zip entry names without a leading slash, while the content
            // types' PartName values carry one.
            Dictionary<string, string> parts = new Dictionary<string, string>
            {
                ["[Content_Types].xml"] = "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">" +
                    "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>" +
                    "<Default Extension=\"xml\" ContentType=\"application/xml\"/>" +
                    "<Override PartName=\"/xl/workbook.xml\" ContentType=\"" + TYPE + "sheet.main+xml\"/>" +
                    "<Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"" + TYPE + "worksheet+xml\"/>" +
                    "<Override PartName=\"/xl/worksheets/sheet2.xml\" ContentType=\"" + TYPE + "worksheet+xml\"/>" +
                    "<Override PartName=\"/xl/externalLinks/externalLink1.xml\" ContentType=\"" + TYPE + "externalLink+xml\"/>" +
                    (isCalcChain ? "<Override PartName=\"/xl/calcChain.xml\" ContentType=\"" + TYPE + "calcChain+xml\"/>" : "") + "</Types>",
                ["_rels/.rels"] = Relationships(Relationship("rId1", "officeDocument", "xl/workbook.xml")),
                ["xl/_rels/workbook.xml.rels"] = Relationships(Relationship("rId1", "worksheet", "worksheets/sheet1.xml") +
                    Relationship("rId2", "worksheet", "worksheets/sheet2.xml") + Relationship("rId3", "externalLink", "/xl/externalLinks/externalLink1.xml") +
                    (isCalcChain ? Relationship("rId4", "calcChain", "calcChain.xml") : "")),
                ["xl/workbook.xml"] = "<workbook xmlns=\"" + MAIN + "\" xmlns:r=\"" + REL + "\">" +
                    "<sheets><sheet name=\"Data\" sheetId=\"1\" r:id=\"rId1\"/><sheet name=\"Calc\" sheetId=\"2\" r:id=\"rId2\"/></sheets>" +
                    "<externalReferences><externalReference r:id=\"rId3\"/></externalReferences>" +
                    "<definedNames><definedName name=\"OldRef\">#REF!</definedName><definedName name=\"Hidden1\" hidden=\"1\">Calc!$B$1</definedName>" +
                    "<definedName name=\"Prices\">Data!$A$1:$A$3</definedName></definedNames></workbook>",
                ["xl/worksheets/sheet1.xml"] = "<worksheet xmlns=\"" + MAIN + "\"><sheetData>" +
                    "<row r=\"1\"><c r=\"A1\"><v>1</v></c><c r=\"B1\"><f>SUM(A1:A3)</f></c></row>" +
                    "<row r=\"2\"><c r=\"A2\"><v>2</v></c><c r=\"B2\"><f t=\"shared\" ref=\"B2:C3\" si=\"0\">$A2*LOG10(A$2)</f></c></row>" +
                    "<row r=\"3\"><c r=\"A3\"><v>3</v></c><c r=\"C3\"><f t=\"shared\" si=\"0\"/></c></row></sheetData>" +
                    "<dataValidations count=\"2\"><dataValidation type=\"list\" sqref=\"C1\"><formula1>$A$1:$A$3</formula1></dataValidation>" +
                    "<dataValidation type=\"whole\" sqref=\"C2\"><formula1>1</formula1><formula2>10</formula2></dataValidation></dataValidations></worksheet>",
                ["xl/worksheets/sheet2.xml"] = "<worksheet xmlns=\"" + MAIN + "\"><sheetData><row r=\"1\">" +
                    "<c r=\"A1\"><f>Data!A1+1</f></c><c r=\"B1\"><f>TODAY()</f></c><c r=\"C1\"><f>SUM([1]Sheet1!$A$1,[1]Sheet1!B2)</f></c></row></sheetData>" +
                    "<extLst><ext uri=\"{CCE6A557-97BC-4b89-ADB6-D9C93CAAB3DF}\" xmlns:x14=\"http://schemas.microsoft.com/office/spreadsheetml/2009/9/main\">" +
                    "<x14:dataValidations count=\"1\" xmlns:xm=\"http://schemas.microsoft.com/office/excel/2006/main\">" +
                    "<x14:dataValidation type=\"whole\" operator=\"greaterThan\"><x14:formula1><xm:f>Data!$A$1</xm:f></x14:formula1><xm:sqref>D1</xm:sqref>" +
                    "</x14:dataValidation></x14:dataValidations></ext></extLst></worksheet>",
                ["xl/externalLinks/externalLink1.xml"] = "<externalLink xmlns=\"" + MAIN + "\" xmlns:r=\"" + REL + "\"><externalBook r:id=\"rId1\"/></externalLink>",
                ["xl/externalLinks/_rels/externalLink1.xml.rels"] = Relationships(
                    "<Relationship Id=\"rId1\" Type=\"" + REL + "/externalLinkPath\" Target=\"file:///C:/books/Other.xlsx\" TargetMode=\"External\"/>"),
            };
            // In the chain, i="1" puts B1, B2 and C3 on the first sheet. Entries without i stay on
            // the previous entry's sheet until i="2" moves A1, B1 and C1 to the second. That gives
            // one entry for each of the six formula cells.
            if (isCalcChain)
            {
                parts["xl/calcChain.xml"] = "<calcChain xmlns=\"" + MAIN + "\"><c r=\"B1\" i=\"1\"/><c r=\"B2\"/><c r=\"C3\"/>" +
                    "<c r=\"A1\" i=\"2\"/><c r=\"B1\"/><c r=\"C1\"/></calcChain>";
            }

            // A GUID in N form, 32 hex digits, keeps each call's file apart from the others and
            // from earlier runs.
            string strPath = Path.Combine(Path.GetTempPath(), "ExcelMaintToolTest_" + Guid.NewGuid().ToString("N") + ".xlsx");
            using (ZipArchive zipArchive = ZipFile.Open(strPath, ZipArchiveMode.Create))
            {
                foreach (KeyValuePair<string, string> part in parts)
                {
                    // A StreamWriter over the entry writes UTF-8 without a byte-order mark,
                    // matching the declaration. Disposing it closes the entry, which Create mode
                    // needs before the next CreateEntry.
                    using (StreamWriter writer = new StreamWriter(zipArchive.CreateEntry(part.Key).Open()))
                    {
                        writer.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + part.Value);
                    }
                }
            }
            return strPath;
        }

        /// <summary>
        /// Wraps the given relationship elements in one Relationships root.
        /// </summary>
        private static string Relationships(string strRelationships)
        {
            return "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" + strRelationships + "</Relationships>";
        }

        /// <summary>
        /// Type is the relationships namespace plus the short name, so worksheet ends in
        /// /relationships/worksheet. Arguments go in unescaped, so they must hold no quotes or
        /// ampersands. The external link's relationship is written by hand because it needs
        /// TargetMode External, which this helper does not emit.
        /// </summary>
        private static string Relationship(string strId, string strType, string strTarget)
        {
            return "<Relationship Id=\"" + strId + "\" Type=\"" + REL + "/" + strType + "\" Target=\"" + strTarget + "\"/>";
        }
    }
}
