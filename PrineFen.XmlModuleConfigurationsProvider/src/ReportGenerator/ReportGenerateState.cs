/*
 * Holds the observable state of a report run: progress percentage and the success, cancel and
 * error flags, whose setters each raise StateChanged with this object. Cancel and ShowResult do no
 * work of their own: they forward to internal events that the owning code subscribes to, and they
 * do nothing when no one has subscribed.
 */
using System;
using PrineFen.Interfaces;
using NLog;

namespace PrineFen.XmlModuleConfigurationsProvider.ReportGenerator
{
   /// <summary>
   /// Реализует свойства, отражающие состояние процесса инициализации данных.
   /// Также данный класс выставляет метод Cancel().
   /// </summary>
   public class ReportGenerateState : IReportGenerateState
   {
      #region Private Fields

      private bool isCanceled;
      private bool isError;
      private bool isSuccess;
      private int percentageProgress;

      #endregion Private Fields

      #region Public Events

      /// <summary>
      /// Событие, которое вызывается при изменении состояния процесса инициализации данных.
      /// </summary>
      public event Action<IReportGenerateState> StateChanged;

      #endregion Public Events

      #region Internal Events

      /// <summary>
      /// Raised by Cancel; internal, so only code in this assembly can react to a cancel request.
      /// </summary>
      internal event Action CancelEvent;

      /// <summary>
      /// Raised by ShowResult, with the same no-subscriber behaviour as Cancel.
      /// </summary>
      internal event Action ShowResultEvent;

      #endregion Internal Events

      #region Public Methods

      /// <summary>
      /// Инициирует отмену процесса инициализации данных.
      /// </summary>
      public void Cancel()
      {
         if (CancelEvent != null)
         {
            CancelEvent();
         }
      }

      public void ShowResult()
      {
         if (ShowResultEvent != null)
         {
            ShowResultEvent();
         }
      }

      #endregion Public Methods

      #region Properties

      /// <summary>
      /// Указывает, что процесс инициализации данных был завершен успешно, а также, успешно прошла проверка данных.
      /// </summary>
      /// <value>
      ///   <c>true</c> if this instance is success; otherwise, <c>false</c>.
      /// </value>
      public bool IsSuccess
      {
         get { return isSuccess; }
         set
         {
            isSuccess = value;
            // StateChanged fires on every assignment, even when the value is unchanged, and runs
            // on the thread that sets the property.
            OnStateChanged();
         }
      }

      /// <summary>
      /// Выполненый процент процесса инициализации данных.
      /// </summary>
      public int PercentageProgress
      {
         get { return percentageProgress; }
         set
         {
            percentageProgress = value;
            OnStateChanged();
         }
      }

      /// <summary>
      /// Указывает, что процесс инициализации данных был отменен.
      /// </summary>
      public bool IsCanceled
      {
         get { return isCanceled; }
         set
         {
            isCanceled = value;
            OnStateChanged();
         }
      }

      /// <summary>
      /// Указывает, что в процессе инициализации данных произошла ошибка.
      /// </summary>
      public bool IsError
      {
         get { return isError; }
         set
         {
            isError = value;
            OnStateChanged();
         }
      }

      /// <summary>
      /// Указывает сообщение об ошибке данных.
      /// Если данные корректны, свойство будет пустым.
      /// </summary>
      public string ErrorMessage
      {
         get;
         // Setting it raises no StateChanged, so listeners see a new message only if it was
         // assigned before a flag setter fires.
         set;
      }

      #endregion

      #region Extended event handling methods

      /// <summary>
      /// Вызов события StateChanged.
      /// </summary>
      private void OnStateChanged()
      {
         // Handlers receive this instance and read every property from it.
         if (StateChanged != null)
            StateChanged(this);
      }

      #endregion
   }
}
