/*
 * Writes the report as one XHTML page into an in-memory UTF-8 stream, filling in the steps that
 * the IReport base class calls in a fixed order: Init, AddTitle, AddReferences, then
 * AddPreContent, the tables and AddPostContent for each group, then AddSubscription and Complete.
 * Every method appends to the shared writer, so output order equals call order. AddTable and
 * AddMatrix set three fields (root level, depth and whether a row is open), which the recursive
 * FormTableContent and FormMatrixContent read and update. Together they lay out nested groups as
 * one table in which group labels span rows and parameter labels span columns.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace PrineFen.XmlModuleConfigurationsProvider.ReportGenerator
{
   /// <summary>
   /// Представляет собой реализацию формирования отчета вида "Параметры настройки модуля" в формате HTML.
   /// </summary>
   /// <seealso cref="T:PrineFen.XmlModuleConfigurationsProvider.ReportGenerator.IReport" />
   public class HtmlReport : IReport
   {
      #region Private Fields

      /// <summary>
      /// Number of label columns in the current table, from EvaluateDepth; a group at level L has
      /// its parameter names span _depth - (L - _rootLevel) of them.
      /// </summary>
      private int _depth;
      /// <summary>
      /// LevelNumber of the group the current table starts from; it is subtracted from nested
      /// LevelNumber values to get a column offset.
      /// </summary>
      private int _rootLevel;
      /// <summary>
      /// True when a &lt;tr&gt; holding a group label cell has been written but not closed, so the
      /// next parameter finishes that row instead of starting a new one.
      /// </summary>
      private bool _rowOpen;
      private MemoryStream _streamReport;
      private StreamWriter _Writer;

      #endregion Private Fields

      #region Protected Methods

      /// <summary>
      /// Initializes this instance.
      /// </summary>
      protected override void Init()
      {
         _streamReport = new MemoryStream();
         // A new stream and writer are made for each report; the writer is never disposed, because
         // disposing it would also close the stream that Complete hands back.
         _Writer = new StreamWriter(_streamReport, Encoding.UTF8);
      }

      /// <summary>
      /// Completes this instance.
      /// </summary>
      /// <returns></returns>
      protected override MemoryStream Complete()
      {
         // Flush pushes buffered text into the stream; without it the end of the page, including
         // the signature table, would be missing from the result.
         _Writer.Flush();
         return _streamReport;
      }

      /// <summary>
      /// Adds the title.
      /// </summary>
      protected override void AddTitle()
      {
         _Writer.Write(
             @"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
<meta http-equiv=""Content-Type"" content=""text/html; charset=utf-8"" />
");
         // Only ModuleName goes into the page title; ModuleNumber is not used in the HTML output.
         _Writer.Write(@"<title>Параметры настройки модуля {0}</title>", ModuleName);

         _Writer.Write(
             @"
</head>
<body>
");

         AddHeading("Параметры настройки модуля " + ModuleName, 1);
      }

      /// <summary>
      /// Adds the references.
      /// </summary>
      protected override void AddReferences()
      {
         _Writer.WriteLine("<h2>Содержание</h2>");
         _Writer.WriteLine("<ol>");
         for (int i = 0; i < ReportParameterGroups.Count; i++)
            _Writer.WriteLine(@"<li><a href=""#unit{0}"">{1}</a></li>", i, ReportParameterGroups[i].Name);
         _Writer.WriteLine("</ol>");
      }

      /// <summary>
      /// Adds the pre content.
      /// </summary>
      /// <param name="nIndex">соответствующий индекс структуры конфигурации.</param>
      protected override void AddPreContent(int nIndex)
      {
         _Writer.Write(@"<div class=""unit"">");
         // Target of the contents link unit{nIndex}; the div opened just before it is closed by
         // AddPostContent.
         _Writer.Write(@"<a name=""unit{0}""></a>", nIndex);
         AddHeading(ReportParameterGroups[nIndex].Name, 2);
      }

      /// <summary>
      /// Adds the post content.
      /// </summary>
      /// <param name="nIndex">соответствующий индекс структуры конфигурации.</param>
      protected override void AddPostContent(int nIndex)
      {
         _Writer.Write(@"</div>");
      }

      /// <summary>
      /// Adds the subscription.
      /// </summary>
      protected override void AddSubscription()
      {
         // Also closes body and html, so this must be the last text written before Complete.
         _Writer.Write(
             @"  <br />
                  <br />
                  <table width=""100%"" border=""0"" cellspacing=""10"" cellpadding=""0"">
                    <tr>
                      <td>
                        Регулировщик _______________
                      </td>
                      <td>
                        Подпись ___________
                      </td>
                      <td>
                        Дата _________
                      </td>
                    </tr>
                  </table>
                </body>
                </html>");
      }

      protected override void AddGap()
      {
         _Writer.WriteLine("<br />");
      }
      /// <summary>
      /// Adds the heading.
      /// </summary>
      /// <param name="strTitle">текст заголовка.</param>
      /// <param name="cLevel">уровень заголовка.</param>
      protected override void AddHeading(string strTitle, byte cLevel)
      {
         // Levels other than 1, 2 or 3 write nothing.
         switch (cLevel)
         {
            case 1:
               _Writer.Write("<h1>" + strTitle + "</h1>");
               break;
            case 2:
               _Writer.Write("<h2>" + strTitle + "</h2>");
               break;
            case 3:
               _Writer.Write("<h3>" + strTitle + "</h3>");
               break;
         }
      }

      /// <summary>
      /// Adds the simple table.
      /// </summary>
      /// <param name="listParams">List of parameters.</param>
      protected override void AddSimpleTable(List<XmlParameter> listParams)
      {
         _Writer.Write(@"<table width=""100%"" border=""1"" cellspacing=""0"" cellpadding=""5"">");

         foreach (XmlParameter param in listParams)
         {
            // Parameters with IsReporting false produce no row; an empty or fully hidden list
            // still yields an empty table element.
            if (!param.IsReporting)
               continue;
            _Writer.WriteLine("<tr>");
            _Writer.WriteLine("<th>" + param.Name + "</th>");
            _Writer.WriteLine("<td>" + GetFormatedValue(param) + "</td>");
            _Writer.WriteLine("</tr>");
         }

         _Writer.Write("</table>");
      }

      /// <summary>
      /// Adds the table.
      /// </summary>
      /// <param name="parametersGroup"></param>
      protected override void AddTable(XmlParameterGroup parametersGroup)
      {
         _Writer.Write(@"<table width=""100%"" border=""1"" cellspacing=""0"" cellpadding=""5"">");

         // All three fields must be set before FormTableContent runs, because it reads them at
         // every level. Example: a group at level 2 whose deepest branch goes down to level 4 gets
         // _depth 3, so its own parameter names span 3 columns and those of the level-4 group span
         // 1.
         _rootLevel = parametersGroup.LevelNumber;

         _depth = EvaluateDepth(parametersGroup);

         _rowOpen = false;

         FormTableContent(parametersGroup);

         _Writer.Write("</table>");
      }

      protected override void AddMatrix(XmlParameterGroup firstparametersGroup, List<IReport.MatrixContent> listContent)
      {
         _rootLevel = firstparametersGroup.LevelNumber;
         _depth = EvaluateDepth(firstparametersGroup);
         _rowOpen = false;
         // Passed by ref through the recursion; it counts the parameter rows written so far and is
         // the index into every column's Parameters list.
         int nRowIndex = 0;


         _Writer.Write(@"<table width=""100%"" border=""1"" cellspacing=""0"" cellpadding=""5"">");

         FormMatrixHeader(listContent);
         FormMatrixContent(firstparametersGroup, listContent, ref nRowIndex);

         _Writer.Write("</table>");

      }

      #endregion Protected Methods

      #region Private Methods

      private void FormMatrixHeader(List<IReport.MatrixContent> listContent)
      {
         _Writer.WriteLine("<tr>");
         // The corner cell spans all _depth label columns so that the column names sit above the
         // value cells.
         _Writer.WriteLine(@"<th colspan=""{0}"">{1}</th>", _depth, " ");

         foreach (IReport.MatrixContent matrixContent in listContent)
            _Writer.WriteLine(@"<th class=""channel"">" + matrixContent.ColumnName + "</th>");

         _Writer.WriteLine("</tr>");
      }

      private void FormMatrixContent(XmlParameterGroup parametersGroup, List<IReport.MatrixContent> listContent, ref int nRowIndex)
      {
         Debug.Assert(parametersGroup != null);

         for (int i = 0; i < parametersGroup.InternalParameters.Count; i++)
         {
            if (!parametersGroup.InternalParameters[i].IsReporting)
               continue;

            // A row is already open when a child-group label cell was just written; the first
            // parameter then completes that row.
            if (!_rowOpen)
               _Writer.WriteLine("<tr>");

            // The span is the number of label columns left at this level, e.g. _depth 3 and one
            // level below the root gives colspan 2; a span of 1 needs no attribute.
            if (_depth - (parametersGroup.LevelNumber - _rootLevel) > 1)
               _Writer.WriteLine(@"<th colspan=""{0}"">{1}</th>", (_depth - (parametersGroup.LevelNumber - _rootLevel)), parametersGroup.InternalParameters[i].Name);
            else
               _Writer.WriteLine(@"<th>" + parametersGroup.InternalParameters[i].Name + "</th>");

            foreach (IReport.MatrixContent matrixContent in listContent)
               _Writer.WriteLine(@"<td>" + (matrixContent.Parameters[nRowIndex].CurrentValue == null ? "<нет значения>" : matrixContent.Parameters[nRowIndex].CurrentValue.ToString()) + "</td>");

            _Writer.WriteLine("</tr>");
            _rowOpen = false;

            nRowIndex++;
         }

         for (int i = 0; i < parametersGroup.InternalChildGroups.Count; i++)
         {
            if (!_rowOpen)
            {
               _Writer.WriteLine("<tr>");
               _rowOpen = true;
            }

            // The rowspan comes from the child's RowNumber, which must equal the rows its subtree
            // writes, or the grid shifts.
            _Writer.WriteLine(@"<th rowspan=""{0}"">{1}</th>", parametersGroup.InternalChildGroups[i].RowNumber, parametersGroup.InternalChildGroups[i].Name);

            FormMatrixContent(parametersGroup.InternalChildGroups[i], listContent, ref nRowIndex);

            // Still open only when the child wrote no reporting parameter and had no child groups,
            // which leaves a label-only row to close here.
            if (_rowOpen)
            {
               _Writer.WriteLine("</tr>");
               _rowOpen = false;
            }
         }
      }

      private void FormTableContent(XmlParameterGroup structConfig)
      {
         for (int i = 0; i < structConfig.InternalParameters.Count; i++)
         {
            if (!structConfig.InternalParameters[i].IsReporting)
               continue;
            if (!_rowOpen)
               _Writer.WriteLine("<tr>");

            if (_depth - (structConfig.LevelNumber - _rootLevel) > 1)
               _Writer.WriteLine(@"<th colspan=""{0}"">{1}</th>", (_depth - (structConfig.LevelNumber - _rootLevel)), structConfig.InternalParameters[i].Name);
            else
               _Writer.WriteLine(@"<th>" + structConfig.InternalParameters[i].Name + "</th>");

            _Writer.WriteLine(@"<td>" + GetFormatedValue(structConfig.InternalParameters[i]) + "</td>");

            _Writer.WriteLine("</tr>");
            _rowOpen = false;
         }

         for (int i = 0; i < structConfig.InternalChildGroups.Count; i++)
         {
            if (!_rowOpen)
            {
               _Writer.WriteLine("<tr>");
               _rowOpen = true;
            }

            // Same row-spanning group label as in the matrix layout; its rows are filled by the
            // recursive call that follows.
            _Writer.WriteLine(@"<th rowspan=""{0}"">{1}</th>", structConfig.InternalChildGroups[i].RowNumber, structConfig.InternalChildGroups[i].Name);

            FormTableContent(structConfig.InternalChildGroups[i]);

            if (_rowOpen)
            {
               _Writer.WriteLine("</tr>");
               _rowOpen = false;
            }
         }
      }

      #endregion Private Methods
   }
}
