/*
 * Builds the report as a MigraDoc document and renders it to PDF with PDFsharp in Complete.
 * AddTitle creates the document's only section, and every later step appends to
 * _document.LastSection, so the steps depend on the order GenerateReport uses. The contents list
 * links each group name to a bookmark named by the group's Tag, which AddPreContent places on that
 * group's heading, and adds a page-number field. Nested groups become one table whose label cells
 * are merged down over a group's rows and right across unused levels. Matrices are split into
 * tables of at most four value columns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PrineFen.Interfaces.Configurations;
using MigraDoc.DocumentObjectModel;
using MigraDoc.DocumentObjectModel.Tables;
using MigraDoc.Rendering;
using NLog;
using PdfSharp.Pdf;

namespace PrineFen.XmlModuleConfigurationsProvider.ReportGenerator
{
   public class PdfReport : IReport
   {
      #region Logger

      private readonly Logger _logger = LogManager.GetCurrentClassLogger();

      #endregion Logger

      #region Private Fields

      /// <summary>
      /// Number of label columns in the current table; cell index _depth holds the value.
      /// </summary>
      private int _depth;
      private Document _document;
      private int _rootLevel;
      /// <summary>
      /// Set when a row was added for a child-group label; the next parameter writes into that row
      /// instead of adding a new one.
      /// </summary>
      private bool _rowOpen;

      #endregion Private Fields

      #region Protected Methods

      /// <summary>
      /// Initializes this instance.
      /// </summary>
      protected override void Init()
      {
         _document = new Document();
         // Styles are defined on the new document before any paragraph refers to them by name.
         DefineStyles();
      }

      /// <summary>
      /// Completes this instance.
      /// </summary>
      /// <returns></returns>
      /// <exception cref="System.OperationCanceledException"></exception>
      protected override MemoryStream Complete()
      {
         // The whole document is laid out here, the slowest step; PDFsharp 6 always writes the
         // text as Unicode.
         PdfDocumentRenderer pdfRenderer = new PdfDocumentRenderer();
         pdfRenderer.Document = _document;
         pdfRenderer.RenderDocument();

         MemoryStream outputStream = new MemoryStream();

         // Checked once more after rendering, so a cancel made during layout still stops the save.
         if (_isCanceled)
            throw new OperationCanceledException();

         // The false argument leaves outputStream open for the caller.
         pdfRenderer.PdfDocument.Save(outputStream, false);

         return outputStream;
      }

      /// <summary>
      /// Adds the title.
      /// </summary>
      protected override void AddTitle()
      {
         // The number suffix is added only when ModuleNumber is non-empty.
         string moduleNumber = string.IsNullOrEmpty(ModuleNumber) ? string.Empty : " (№" + ModuleNumber + ")";

         _document.Info.Title = "Configuration_" + ModuleName;
         string strTitle = "Параметры настройки модуля " + ModuleName + moduleNumber;
         Section section = _document.AddSection();
         // Only the top and bottom margins change; left and right keep the defaults, which the
         // table width calculations read from DefaultPageSetup.
         section.PageSetup.TopMargin = "0.5cm";
         section.PageSetup.BottomMargin = "2cm";

         section.PageSetup.StartingNumber = 1; // нумерация страниц

         section.AddParagraph(strTitle, "Heading1");

         Paragraph paragraphFooter = new Paragraph();

         // The footer repeats the title, then tabs to the Footer style's stops at 8 cm and 16 cm
         // and shows the current page out of the total page count.
         paragraphFooter.AddText(strTitle);
         paragraphFooter.AddTab();
         paragraphFooter.AddTab();
         paragraphFooter.AddText("Стр. ");
         paragraphFooter.AddPageField();
         paragraphFooter.AddText(" из ");
         paragraphFooter.AddNumPagesField();

         section.Footers.Primary.Add(paragraphFooter);

         _logger.Debug("AddTitle");
      }



      /// <summary>
      /// Adds the references.
      /// </summary>
      protected override void AddReferences()
      {
         AddHeading("Содержание", 1);
         // Contents entries go into the same section, directly after this heading.
         Section section = _document.LastSection;

         foreach (IParameterGroup parametersGroup in ReportParameterGroups)
         {
            Paragraph paragraph = section.AddParagraph();
            paragraph.Style = "TOC";
            // The link target is the bookmark that AddPreContent sets from the same Tag; the TOC
            // style's dotted right tab at 16 cm pushes the page number after the tab to the right.
            Hyperlink hyperlink = paragraph.AddHyperlink(parametersGroup.Tag);
            hyperlink.AddText(parametersGroup.Name + "\t");
            hyperlink.AddPageRefField(parametersGroup.Tag);
         }

         _logger.Debug("AddReferences");
      }

      /// <summary>
      /// Adds the pre content.
      /// </summary>
      /// <param name="nIndex">соответствующий индекс структуры конфигурации.</param>
      protected override void AddPreContent(int nIndex)
      {
          
          
         Paragraph paragraph = _document.LastSection.AddParagraph(ReportParameterGroups[nIndex].Name, "Heading2");
         // The bookmark name must match the Tag used by the contents hyperlink and page field, or
         // the entry points nowhere.
         paragraph.AddBookmark(ReportParameterGroups[nIndex].Tag);

         _logger.Debug("AddPreContent");
      }

      /// <summary>
      /// Adds the post content.
      /// </summary>
      /// <param name="nIndex">соответствующий индекс структуры конфигурации.</param>
      protected override void AddPostContent(int nIndex)
      {
      }

      /// <summary>
      /// Adds the subscription.
      /// </summary>
      protected override void AddSubscription()
      {
         // The date is filled in with today's long date in the current culture; the tab characters
         // align with the Subscription style's two centre stops.
         _document.LastSection.AddParagraph("Регулировщик_______________________\tПодпись___________\tДата " + DateTime.Now.ToLongDateString(), "Subscription");

         _logger.Debug("AddSubscription");
      }

      protected override void AddGap()
      {
         Section section = _document.LastSection;
         // An empty paragraph acts as vertical space between tables.
         section.AddParagraph();

         _logger.Debug("AddGap");
      }

      /// <summary>
      /// Adds the heading.
      /// </summary>
      /// <param name="strTitle">текст заголовка.</param>
      /// <param name="cLevel">уровень заголовка.</param>
      protected override void AddHeading(string strTitle, byte cLevel)
      {
         // Levels other than 1, 2 or 3 add no paragraph; only the log line is written.
         switch (cLevel)
         {
            case 1:
               _document.LastSection.AddParagraph(strTitle, "Heading1");
               break;
            case 2:
               _document.LastSection.AddParagraph(strTitle, "Heading2");
               break;
            case 3:
               _document.LastSection.AddParagraph(strTitle, "Heading3");
               break;
         }

         _logger.Debug("AddHeading" + strTitle);
      }

      /// <summary>
      /// Adds the simple table.
      /// </summary>
      /// <param name="listParams">параметры.</param>
      protected override void AddSimpleTable(List<XmlParameter> listParams)
      {
         Table table = new Table();
         table.Borders.Width = _unitTableBordersWidth;

         // Usable width is the page width minus the left and right margins, split into two equal
         // columns: names left-aligned, values centred.
         Unit columnWidth = (Unit)(((float)_document.DefaultPageSetup.PageWidth - (float)_document.DefaultPageSetup.LeftMargin - (float)_document.DefaultPageSetup.RightMargin) / 2);
         table.AddColumn(columnWidth).Format.Alignment = ParagraphAlignment.Left;
         table.AddColumn(columnWidth).Format.Alignment = ParagraphAlignment.Center;

         foreach (XmlParameter param in listParams)
         {
            if (!param.IsReporting)
               continue;
            Row row = table.AddRow();
            row.Cells[0].AddParagraph(param.Name);
            row.Cells[1].AddParagraph(GetFormatedValue(param));
         }

         _document.LastSection.Add(table);

         _logger.Debug("AddSimpleTable amountParams:" + listParams.Count);
      }

      /// <summary>
      /// Adds the table.
      /// </summary>
      /// <param name="parametersGroup">структура конфигурации.</param>
      protected override void AddTable(XmlParameterGroup parametersGroup)
      {
         // These fields must be set before FormTableContent runs, since every recursion level
         // reads them.
         _rootLevel = parametersGroup.LevelNumber;
         _depth = EvaluateDepth(parametersGroup);

         _rowOpen = false;

         Table table = new Table();
         table.Borders.Width = _unitTableBordersWidth;

         // Column unit = usable width / (_depth + 2): _depth - 1 label columns of one unit, a last
         // label column of two units and a value column of one unit, which adds up to the full
         // width. Example: _depth 2 gives quarter units laid out as 1 + 2 + 1.
         Unit columnWidth = (Unit)(((float)_document.DefaultPageSetup.PageWidth - (float)_document.DefaultPageSetup.LeftMargin - (float)_document.DefaultPageSetup.RightMargin) / (_depth + 1 + 1));
         for (int i = 0; i < _depth - 1; i++)
            table.AddColumn(columnWidth).Format.Alignment = ParagraphAlignment.Left;

         table.AddColumn((Unit)((float)columnWidth * 2)).Format.Alignment = ParagraphAlignment.Left;
         table.AddColumn(columnWidth).Format.Alignment = ParagraphAlignment.Center;

         FormTableContent(table, parametersGroup);

         _document.LastSection.Add(table);

         _logger.Debug("AddTable of XmlStructConfig: " + parametersGroup.Name);
      }

      private void FormTableContent(Table table, XmlParameterGroup parametersGroup)
      {
         // Label columns to the right of this level's cell that a parameter name must also cover.
         // Example: _depth 3, group one level below the root: 3 - 1 - 1 = 1, so the name cell at
         // index 1 merges into index 2 and the value goes to index 3.
         int nDelta = _depth - (parametersGroup.LevelNumber - _rootLevel) - 1;

         bool bMerageRight = (nDelta > 0);

         foreach (XmlParameter parameter in parametersGroup.Parameters)
         {
            if (!parameter.IsReporting)
               continue;
            // If a child-group label has just added a row, the first parameter reuses it and
            // clears the flag.
            if (!_rowOpen)
               table.AddRow();
            else
               _rowOpen = false;

            table.Rows[table.Rows.Count - 1].Cells[parametersGroup.LevelNumber - _rootLevel].AddParagraph(parameter.Name);
            table.Rows[table.Rows.Count - 1].Cells[_depth].AddParagraph(GetFormatedValue(parameter));

            if (bMerageRight)
               table.Rows[table.Rows.Count - 1].Cells[parametersGroup.LevelNumber - _rootLevel].MergeRight = nDelta;
         }

         foreach (XmlParameterGroup childParamsGroup in parametersGroup.InternalChildGroups)
         {
            if (!_rowOpen)
            {
               table.AddRow();
               // Rows carrying group labels are centred vertically, so a label merged over several
               // rows sits in the middle.
               table.Rows[table.Rows.Count - 1].VerticalAlignment = VerticalAlignment.Center;
               _rowOpen = true;
            }

            table.Rows[table.Rows.Count - 1].Cells[parametersGroup.LevelNumber - _rootLevel].AddParagraph(childParamsGroup.Name);
            // MergeDown covers RowNumber rows in total; RowNumber must equal the rows this subtree
            // adds, or the merge reaches into the wrong rows.
            if (childParamsGroup.RowNumber > 1)
               table.Rows[table.Rows.Count - 1].Cells[parametersGroup.LevelNumber - _rootLevel].MergeDown = childParamsGroup.RowNumber - 1;

            FormTableContent(table, childParamsGroup);
         }
      }

      /// <summary>
      /// Adds the complex table.
      /// </summary>
      /// <param name="firstParametersGroup">первая группа параметров.</param>
      /// <param name="contents">соотвтствующие данные.</param>
      protected override void AddMatrix(XmlParameterGroup firstParametersGroup, List<MatrixContent> contents)
      {
         const int nMaxColumn = 4; //максимальное разрешенное количество столбцов

         // Example: 10 columns give tables for columns 0 to 3 and 4 to 7, each followed by a gap,
         // then a last table for 8 and 9; exactly 8 columns give two full tables and no remainder.
         if (contents.Count > nMaxColumn)
         {
            int nStartColumn = 0;

            for (; !(nStartColumn + nMaxColumn > contents.Count); nStartColumn += nMaxColumn)
            {
               // The row index restarts for every chunk, because each chunk walks the same rows
               // again with a different column range.
               int nRowIndex = 0;

               FormMatrixContent(firstParametersGroup, contents, ref nRowIndex, nStartColumn, nStartColumn + nMaxColumn);

               AddGap();
            }

            if (nStartColumn < contents.Count)
            {
               int nRowIndex = 0;
               FormMatrixContent(firstParametersGroup, contents, ref nRowIndex, nStartColumn, contents.Count);
            }
         }
         else
         {
            int nRowIndex = 0;
            FormMatrixContent(firstParametersGroup, contents, ref nRowIndex, 0, contents.Count);
         }
      }

      private void FormMatrixHeader(Table table, List<MatrixContent> contents, int startColumnIndex, int lastColumnIndex)
      {
         // Unit = usable width / (value columns + 2); the label column gets two units and each
         // value column one, e.g. 4 value columns give units of one sixth.
         Unit columnWidth = (Unit)(((float)_document.DefaultPageSetup.PageWidth - (float)_document.DefaultPageSetup.LeftMargin - (float)_document.DefaultPageSetup.RightMargin) / (1 + lastColumnIndex - startColumnIndex + 1));

         table.AddColumn((Unit)((float)columnWidth * 2)).Format.Alignment = ParagraphAlignment.Left;

         for (int i = 0; i < lastColumnIndex - startColumnIndex; i++)
         {
            table.AddColumn(columnWidth).Format.Alignment = ParagraphAlignment.Center;
         }

         Row row = table.AddRow();
         // Blank corner cell above the label column.
         row.Cells[0].AddParagraph(" ");
         for (int i = 0; i < lastColumnIndex - startColumnIndex; i++)
         {
            row.Cells[1 + i].AddParagraph(contents[i + startColumnIndex].ColumnName);
         }
      }

      private void FormMatrixContent(XmlParameterGroup parametersGroup, List<MatrixContent> listContent, ref int nRowIndex, int nStartColumnIndex, int nLastColumnIndex)
      {
         // A table is made only for groups that have their own parameters; each gets a separate
         // table with its own header row, and child groups appear as level-3 headings between
         // tables rather than as merged label cells.
         if (parametersGroup.InternalParameters.Count > 0)
         {
            Table table = new Table();

            table.Borders.Width = _unitTableBordersWidth;
            FormMatrixHeader(table, listContent, nStartColumnIndex, nLastColumnIndex);

            foreach (XmlParameter param in parametersGroup.Parameters)
            {
               if (!param.IsReporting)
                  continue;
               table.AddRow();
               table.Rows[table.Rows.Count - 1].Cells[0].AddParagraph(param.Name);

               for (int i = 0; i < nLastColumnIndex - nStartColumnIndex; i++)
               {
                  // Column i of this chunk reads listContent[nStartColumnIndex + i] at the shared
                  // row index; values go through GetFormatedValue.
                  table.Rows[table.Rows.Count - 1].Cells[1 + i].AddParagraph(GetFormatedValue(listContent[i + nStartColumnIndex].Parameters[nRowIndex]));
               }

               // The shared index advances once per reporting parameter, across all groups and
               // tables of this chunk.
               nRowIndex++;
            }

            _document.LastSection.Add(table);
         }

         foreach (XmlParameterGroup childParamsGroup in parametersGroup.InternalChildGroups)
         {
            AddHeading(childParamsGroup.Name, 3);
            FormMatrixContent(childParamsGroup, listContent, ref nRowIndex, nStartColumnIndex, nLastColumnIndex);
         }
      }

      #endregion Protected Methods

      #region Private Methods

      /// <summary>
      /// Определяет стили для документа.
      /// </summary>
      private void DefineStyles()
      {
         // Normal is the base that the TOC and Subscription styles below inherit from.
         Style normalStyle = _document.Styles["Normal"];
         normalStyle.Font.Name = "Arial";
         normalStyle.Font.Size = 9;

         Style heading1Style = _document.Styles["Heading1"];
         heading1Style.Font.Name = "Arial";
         heading1Style.Font.Size = 14;
         heading1Style.Font.Bold = true;
         heading1Style.ParagraphFormat.PageBreakBefore = false;
         heading1Style.ParagraphFormat.SpaceBefore = 6;
         heading1Style.ParagraphFormat.SpaceAfter = 6;
         heading1Style.ParagraphFormat.OutlineLevel = OutlineLevel.Level1;
         // KeepWithNext keeps a heading on the same page as the content that follows it.
         heading1Style.ParagraphFormat.KeepWithNext = true;

         Style heading2Style = _document.Styles["Heading2"];
         heading2Style.Font.Size = 12;
         heading2Style.Font.Bold = true;
         heading2Style.ParagraphFormat.PageBreakBefore = false;
         heading2Style.ParagraphFormat.SpaceBefore = 12;
         heading2Style.ParagraphFormat.SpaceAfter = 6;
         heading2Style.ParagraphFormat.OutlineLevel = OutlineLevel.Level1;
         heading2Style.ParagraphFormat.KeepWithNext = true;

         Style heading3Style = _document.Styles["Heading3"];
         heading3Style.Font.Size = 10;
         heading3Style.Font.Bold = true;
         heading3Style.ParagraphFormat.SpaceBefore = 4;
         heading3Style.ParagraphFormat.SpaceAfter = 3;
         heading3Style.ParagraphFormat.OutlineLevel = OutlineLevel.Level1;
         heading3Style.ParagraphFormat.KeepWithNext = true;

         _document.Styles["Header"].ParagraphFormat.AddTabStop("16cm", TabAlignment.Right);

         Style footerStyle = _document.Styles["Footer"];
         footerStyle.ParagraphFormat.AddTabStop("8cm", TabAlignment.Center);
         footerStyle.ParagraphFormat.Font.Size = 7;
         footerStyle.ParagraphFormat.AddTabStop("16cm", TabAlignment.Center);
         footerStyle.ParagraphFormat.Alignment = ParagraphAlignment.Justify;

         // AddStyle creates new named styles; Init builds a fresh Document for every report, so
         // these are added once per document.
         Style TOCStyle = _document.Styles.AddStyle("TOC", "Normal");
         TOCStyle.ParagraphFormat.AddTabStop("16cm", TabAlignment.Right, TabLeader.Dots);
         TOCStyle.ParagraphFormat.Font.Color = Colors.Blue;

         Style subscriptionStyle = _document.Styles.AddStyle("Subscription", "Normal");
         subscriptionStyle.ParagraphFormat.SpaceBefore = 6;
         subscriptionStyle.ParagraphFormat.AddTabStop("8cm", TabAlignment.Center, TabLeader.Spaces);
         subscriptionStyle.ParagraphFormat.AddTabStop("16cm", TabAlignment.Center, TabLeader.Spaces);
         subscriptionStyle.ParagraphFormat.Alignment = ParagraphAlignment.Justify;
      }


      /// <summary>
      /// Border width applied to every table this class creates.
      /// </summary>
      private readonly Unit _unitTableBordersWidth = 0.5;//Единицы.ширина_границ_таблиц

      #endregion Private Methods
   }
}
