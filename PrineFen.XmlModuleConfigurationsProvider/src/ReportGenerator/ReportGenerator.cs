/*
 * Produces a PDF report for an XML-backed module layout on a background task. It returns a
 * ReportGenerateState at once, and progress, cancellation, error and success are reported by
 * setting that object's properties. Only a ModuleConfiguration is processed; for any other layout
 * the returned state is never updated. A cancel request reaches the PdfReport through the state's
 * CancelEvent. The finished stream is written to the constructor's path and opened only when
 * ShowResultEvent is raised after generation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;
using PrineFen.XmlModuleConfigurationsProvider.Entities;

namespace PrineFen.XmlModuleConfigurationsProvider.ReportGenerator
{
    public class ReportGenerator : IReportGenerator
    {
        /// <summary>
        /// Destination file for the report; FileMode.Create overwrites any existing file there.
        /// </summary>
        private readonly string path;

        public ReportGenerator(string path)
        {
            this.path = path;
        }

        public IReportGenerateState Generate(IModuleLayout configuration,
            IEnumerable<IParameterGroup> groups)
        {
            var state = new ReportGenerateState();
            try
            {
                // A layout of another type skips all work and returns a state with no flag set.
                if (configuration is ModuleConfiguration xmlConfig)
                {
                    // Предварительная обработка - заполнение внутренних параметров для подсчета шаблонных символов в статических параметрах
                    XmlConfigurationsProvider.CountCharacters(xmlConfig.InternalParameterGroup);
                    foreach (var reportGroup in xmlConfig.InternalReportGroups)
                        XmlConfigurationsProvider.CountCharacters(reportGroup);
                    var pdfGenerator = new PdfReport();
                    // Cancelling only sets the generator's flag. The outcome is decided
                    // afterwards, from OperationCanceledException or by reading that flag.
                    state.CancelEvent += () => pdfGenerator.IsCanceled = true;
                    // Генератор работает в отдельном потоке:
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            // moduleNumber stays null when the parameter or its current value is
                            // missing. A value that formats as an empty string is replaced by the
                            // text "не определена".
                            string moduleNumber = null;
                            if (xmlConfig.ModuleNumberParameter?.CurrentValue != null)
                            {
                                var number = xmlConfig.ModuleNumberParameter.CurrentValue.ToString();
                                moduleNumber = string.IsNullOrEmpty(number)
                                    ? "не определена"
                                    : number;
                            }

                            // Groups that are not XmlParameterGroup become null entries in the
                            // list passed to the generator.
                            var stream = pdfGenerator.GenerateReport(
                                xmlConfig.ModuleInfo.Name,
                                moduleNumber,
                                groups.Select(x => x as XmlParameterGroup).ToList(),
                                progress => state.PercentageProgress = progress);


                            // Вызывается при готовности результата(при необходимости)

                            state.ShowResultEvent += () =>
                            {
                                // A null stream skips both writing and opening. Both steps run on
                                // whichever thread raises ShowResultEvent.
                                if (stream == null) return;
                                using (Stream file = new FileStream(path, FileMode.Create, FileAccess.Write,
                                    FileShare.None
                                ))
                                {
                                    stream.WriteTo(file);
                                }

                                // UseShellExecute opens the file with the application the system
                                // associates with its type.
                                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
                            };
                        }
                        catch (OperationCanceledException)
                        {
                            state.IsCanceled = true;
                        }
                        catch (Exception e)
                        {
                            // The return skips the flags below, so an error never also reports
                            // success or 100 percent.
                            state.ErrorMessage = e.Message;
                            state.IsError = true;
                            return;
                        }

                        // Execution reaches this check after normal completion and also after the
                        // OperationCanceledException handler.
                        if (pdfGenerator.IsCanceled)
                        {
                            state.IsCanceled = true;
                        }
                        else
                        {
                            state.PercentageProgress = 100;
                            state.IsSuccess = true;
                        }
                    });
                }
            }
            catch (Exception e)
            {
                // This catches failures raised before the task starts, such as during character
                // counting; failures inside the task are handled there.
                state.IsError = true;
                state.ErrorMessage = e.Message;
            }

            return state;
        }
    }
}
