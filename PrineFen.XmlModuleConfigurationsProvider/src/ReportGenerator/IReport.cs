/*
 * Abstract base for the report formats: GenerateReport runs a fixed sequence of abstract steps,
 * and each subclass renders them in its own output format. Before every step it checks the cancel
 * flag and throws OperationCanceledException if the flag is set, and after each step it reports a
 * fixed progress percentage. For each top-level group, AddContent chooses between one nested table
 * and a mix of matrices and tables. In a matrix, sibling groups that share a TableId become
 * side-by-side value columns. The helpers here flatten groups, measure nesting depth and format
 * values for the subclasses.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PrineFen.XmlModuleConfigurationsProvider.ReportGenerator
{
   /// <summary>
   /// Представляет собой интерфейс отчета.
   /// </summary>
   public abstract class IReport
   {
      #region Protected Fields

      /// <summary>
      /// Read directly by GenerateReport and by PdfReport.Complete; written through the locked
      /// IsCanceled property.
      /// </summary>
      protected bool _isCanceled;

      #endregion Protected Fields

      #region Private Fields

      /// <summary>
      /// Lock used by the IsCanceled getter and setter, so the flag can be set from another thread
      /// while a report is being built.
      /// </summary>
      private readonly object _syncObject = new object();

      #endregion Private Fields

      #region Properties

      /// <summary>
      /// Есть флаг отмены.
      /// </summary>
      public bool IsCanceled
      {
         get
         {
            lock (_syncObject)
               return _isCanceled;
         }
         set
         {
            lock (_syncObject)
               _isCanceled = value;
         }
      }

      /// <summary>
      /// Имя текущего модуля.
      /// </summary>
      protected string ModuleName { get; private set; }
      /// <summary>
      /// Серийный номер того модуля, для которого формируется отчет.
      /// </summary>
      protected string ModuleNumber { get; private set; }
      /// <summary>
      /// Включает ссылки на internal Parameters Group (содержит все параметры + групы) для отчета.
      /// </summary>
      protected List<XmlParameterGroup> ReportParameterGroups { get; private set; }

      #endregion Properties

      #region Public Methods

      /// <summary>
      /// Generates the report.
      /// </summary>
      /// <param name="moduleName">рабочий описатель модуля.</param>
      /// <param name="moduleNumber">серийный номер модуля.</param>
      /// <param name="listStructs">коллекция структур ConfigurationStruct соответвующего модуля.</param>
      /// <param name="progressChangedAction">The progress changed action.</param>
      /// <returns></returns>
      public MemoryStream GenerateReport(string moduleName, string moduleNumber, List<XmlParameterGroup> listStructs,
                                                 Action<int> progressChangedAction)
      {
         // Stored before any step runs, so every step can read the module data and the group list.
         ModuleName = moduleName;
         ModuleNumber = moduleNumber;
         ReportParameterGroups = listStructs;

         // Cancellation is noticed only at these checks between steps, plus once inside
         // PdfReport.Complete; a step that has started runs to its end.
         if (_isCanceled)
            throw new OperationCanceledException();

         Init();

         // progressChangedAction is called without a null check, so it must be supplied; it
         // receives 15, 30, 45, 60, 80 and finally 100.
         progressChangedAction(15);

         if (_isCanceled)
            throw new OperationCanceledException();

         AddTitle();

         progressChangedAction(30);

         if (_isCanceled)
            throw new OperationCanceledException();

         AddReferences();

         progressChangedAction(45);

         if (_isCanceled)
            throw new OperationCanceledException();

         AddContent();

         progressChangedAction(60);

         if (_isCanceled)
            throw new OperationCanceledException();

         AddSubscription();

         progressChangedAction(80);

         if (_isCanceled)
            throw new OperationCanceledException();

         // The subclass's stream is returned as is, after the last cancellation check.
         MemoryStream outputStream = Complete();

         progressChangedAction(100);

         return outputStream;
      }

      #endregion Public Methods

      #region Protected Methods

      /// <summary>
      /// Adds the content.
      /// </summary>
      private void AddContent()
      {
         // The index is passed to the pre and post steps so they can look up the same group, for
         // example to match its contents entry.
         for (int i = 0; i < ReportParameterGroups.Count; i++)
         {
            AddPreContent(i);

            if (CanPresentAsMatrix(ReportParameterGroups[i]))
               AddComplexTable(ReportParameterGroups[i]);
            else
               AddTable(ReportParameterGroups[i]);

            AddPostContent(i);
         }
      }

      /// <summary>
      /// Determines whether this instance [can present as matrix].
      /// </summary>
      /// <param name="parametersGroup">The parameters group.</param>
      /// <returns></returns>
      private bool CanPresentAsMatrix(XmlParameterGroup parametersGroup)
      {
         // True as soon as any direct child has a TableId above zero; deeper descendants are not
         // examined, and a group with no children is always drawn by AddTable.
         bool retValue = false;

         foreach (XmlParameterGroup parametersGroup_Child in parametersGroup.InternalChildGroups)
         {
            if (parametersGroup_Child.TableId > 0)
            {
               retValue = true;
               break;
            }
         }

         return retValue;
      }
      /// <summary>
      /// One matrix column: its header text and the flattened parameters whose values fill the
      /// column from top to bottom.
      /// </summary>
      protected class MatrixContent
      {
         private readonly List<XmlParameter> _parameters = new List<XmlParameter>();
         public List<XmlParameter> Parameters
         {
            get { return _parameters; }
         }

         public MatrixContent(string strName)
         {
            ColumnName = strName;
         }

         public string ColumnName { get; private set; }
      }

      /// <summary>
      /// Adds the complex table.
      /// </summary>
      /// <param name="parametersGroup">The configuration structure.</param>
      private void AddComplexTable(XmlParameterGroup parametersGroup)
      {
         // Walks the direct children in order. Consecutive children that share a positive TableId
         // are collected as columns of one matrix, which is written, followed by a gap, when the
         // TableId changes, when a child without a TableId appears, or when the loop ends.
         // Example: children with TableId 1, 1, 0, 2 give a two-column matrix, then a level-3
         // heading with a nested table, then a one-column matrix.
         XmlParameterGroup internalParameterGroup = null;
         List<MatrixContent> listData = new List<MatrixContent>();
         // Starts at 0, which no table child can match, so the first table child always opens a
         // new run.
         int nCurrentTableType = 0;
         // A value above zero means listData holds columns that have not been written yet.
         int nBuferCount = 0;

         foreach (XmlParameterGroup childParametersGroup in parametersGroup.InternalChildGroups)
         {
            if (childParametersGroup.TableId > 0)
            {
               if (childParametersGroup.TableId == nCurrentTableType)
               {
                  nBuferCount++;

               }
               else
               {
                  if (nBuferCount > 0)
                  {
                     // The group kept in internalParameterGroup supplies the row labels for every
                     // column of the matrix.
                     AddMatrix(internalParameterGroup, listData);
                     AddGap();
                  }

                  listData.Clear();
                  nCurrentTableType = childParametersGroup.TableId;
                  internalParameterGroup = childParametersGroup;

                  nBuferCount = 1;

               }

               MatrixContent mc = new MatrixContent(childParametersGroup.Name);
               // mc is never null here, so the ref call does not replace it and the parameters are
               // added to this column in place.
               GetAllParameters(childParametersGroup, ref mc);
               listData.Add(mc);
            }
            else
            {
               if (nBuferCount > 0)
               {
                  AddMatrix(internalParameterGroup, listData);
                  AddGap();
                  listData.Clear();
                  nBuferCount = 0;
               }

               AddHeading(childParametersGroup.Name, 3);
               AddTable(childParametersGroup);
               AddGap();
            }

         }

         if (nBuferCount > 0)
         {
            AddMatrix(internalParameterGroup, listData);
            AddGap();
            listData.Clear();
         }

         // The group's own parameters come after all child content; AddSimpleTable still drops
         // those not marked IsReporting.
         if (parametersGroup.InternalParameters.Count > 0)
         {
            AddSimpleTable(parametersGroup.InternalParameters);
            AddGap();
         }
      }

      protected void GetAllParameters(XmlParameterGroup parametersGroup, ref MatrixContent content)
      {
         // When no column is passed in, a new one named after the group is created and handed back
         // through the ref parameter.
         if (content == null)
            content = new MatrixContent(parametersGroup.Name);

         // Pre-order: a group's own parameters first, then each child's subtree in turn; the
         // matrix steps read rows in the same order through a shared row index.
         foreach (XmlParameter param in parametersGroup.InternalParameters)
         {
            content.Parameters.Add(param);
         }

         foreach (XmlParameterGroup childParametersGroup in parametersGroup.InternalChildGroups)
         {
            GetAllParameters(childParametersGroup, ref content);
         }
      }

      protected string GetFormatedValue(XmlParameter parameter)
      {
         // Prefers CurrentValueString when it is non-empty; otherwise it uses
         // CurrentValue.ToString(), or the placeholder text when CurrentValue is null.
         return !string.IsNullOrEmpty(parameter.CurrentValueString) ? parameter.CurrentValueString : parameter.CurrentValue == null ? "<нет значения>" : parameter.CurrentValue.ToString();
      }
      protected int EvaluateDepth(XmlParameterGroup parametersGroup)
      {
         // Counts the levels in the tallest branch: a group without children gives 1, and a group
         // whose child has a child of its own gives 3.
         int retDepth = 1;
         int nDepth = 0;

         foreach (XmlParameterGroup childParamsGroup in parametersGroup.InternalChildGroups)
         {
            int nLocalDepth = EvaluateDepth(childParamsGroup);
            if (nDepth < nLocalDepth)
               nDepth = nLocalDepth;
         }

         retDepth += nDepth;

         return retDepth;
      }
      #endregion Protected Methods

      #region Abstract Methods

      /// <summary>
      /// Initializes this instance.
      /// </summary>
      protected abstract void Init();

      /// <summary>
      /// Completes this instance.
      /// </summary>
      /// <returns></returns>
      protected abstract MemoryStream Complete();

      /// <summary>
      /// Adds the title.
      /// </summary>
      protected abstract void AddTitle();

      /// <summary>
      /// Adds the references.
      /// </summary>
      protected abstract void AddReferences();

      /// <summary>
      /// Adds the pre content.
      /// </summary>
      /// <param name="nIndex">соответствующий индекс структуры конфигурации.</param>
      protected abstract void AddPreContent(int nIndex);

      /// <summary>
      /// Adds the post content.
      /// </summary>
      /// <param name="nIndex">соответствующий индекс структуры конфигурации.</param>
      protected abstract void AddPostContent(int nIndex);

      /// <summary>
      /// Adds the subscription.
      /// </summary>
      protected abstract void AddSubscription();

      /// <summary>
      /// Vertical space that AddComplexTable inserts after each table or matrix.
      /// </summary>
      protected abstract void AddGap();

      /// <summary>
      /// Adds the heading.
      /// </summary>
      /// <param name="strTitle">текст заголовка.</param>
      /// <param name="cLevel">уровень заголовка.</param>
      protected abstract void AddHeading(string strTitle, byte cLevel);

      /// <summary>
      /// Adds the simple table.
      /// </summary>
      /// <param name="parameters">List of parameters that are children of parent config.</param>
      protected abstract void AddSimpleTable(List<XmlParameter> parameters);

      /// <summary>
      /// Adds the simple table.
      /// </summary>
      /// <param name="parameterGroup">List of tables of parameters that are children of parent config.</param>
      protected abstract void AddTable(XmlParameterGroup parameterGroup);

      /// <summary>
      /// Draws one matrix whose row labels come from firstParametersGroup and whose value columns
      /// are contents, in list order.
      /// </summary>
      protected abstract void AddMatrix(XmlParameterGroup firstParametersGroup, List<MatrixContent> contents);
      #endregion
   }
}
