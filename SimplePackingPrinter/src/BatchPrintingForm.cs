/*
 * Runs batch label printing for one product: the operator picks a product by button or scan,
 * enters how many labels to print, and starts, pauses or resumes a background thread that prints
 * portion labels one at a time. After each portion, the thread may close a box and then a pallet
 * once the registrator's counts reach the product's limits, printing those labels and prompting
 * for auto-scoped variables. The UI thread and the printing thread share m_state,
 * m_needToPrintLabels and m_printingThread; the UI changes the state, and the loop reads it before
 * each cycle. Each registration that succeeds is journaled and followed by a state save when a
 * StateSaver was given.
 */
namespace SimplePackingPrinter
{
    using System;
    using System.Data;
    using System.Linq;
    using System.Threading;

    using BusinessSolutions.Intermec.Gui;
    using BusinessSolutions.Intermec.Gui.Controls;
    using BusinessSolutions.Intermec.Gui.Events;
    using BusinessSolutions.Intermec.Gui.Forms;

    using Common;
    using Common.Label;
    using Common.Extensions;
    using Common.Formula;

    using Intermec.Printer;

    using BSLogs;

    internal class BatchPrintingForm : Form
    {
        private const string NumberOfLabels = "Введите кол-во этикеток";

        /// <summary>
        /// Caption of the copies prompt that MakePrintingThreadParameters shows when
        /// Settings.Instance.AskNumberOfCopies is set.
        /// </summary>
        private const string NumberOfCopiesCaption = "Введите кол-во копий";

        /// <summary>
        /// The buttons and labels are created in BuildLayout, so UpdateLabels can only run after
        /// the layout has been built.
        /// </summary>
        private Button m_productButton;

        private Button m_requiredLabelsButton;

        private Button m_startPauseButton;

        private Label m_needToPrintLabel;

        private Label m_numberOfCopiesLabel;

        private readonly Project m_project;

        private readonly Resolver m_resolver;

        private readonly Registrator m_registrator;

        private readonly Journal m_journal;

        private readonly StateSaver m_stateSaver;

        /// <summary>
        /// Batch size entered by the operator; null until the operator enters it, which leaves
        /// m_needToPrintLabels null and makes MakePrintingThreadParameters refuse to start.
        /// </summary>
        private int? m_requiredLabels = null;

        /// <summary>
        /// Labels still to print in the current batch. It is reset to m_requiredLabels on a product
        /// change, a count change, a start from Ready and a change made in the box menu, and it is
        /// decremented by the printing thread after each printed portion.
        /// </summary>
        private int? m_needToPrintLabels = null;

        /// <summary>
        /// Ready means the next start begins a new batch; Printing lets the loop run; Paused and
        /// Stopped both resume with the remaining count kept, Stopped being set after a failure.
        /// </summary>
        private CurrentState m_state = CurrentState.Ready;

        /// <summary>
        /// Newest printing thread; an older thread's loop ends once this no longer refers to it,
        /// and OnClosing joins it.
        /// </summary>
        private Thread m_printingThread = null;

        private int m_lastEnteredNumberOfCopies = 1;

        /// <summary>
        /// Copies per portion label: starts at PortionRepeats, is replaced by the product's
        /// SPPrintCountField when that is 0 or more, may be re-entered at each start, and is raised
        /// to at least 1 there.
        /// </summary>
        private int m_currentNumberOfCopies = 1;

        public BatchPrintingForm(Project project, Journal journal, StateSaver stateSaver)
        {
            m_project = project;
            Caption = m_project.Name;
            m_resolver = new Resolver(m_project);
            // The same resolver serves field, variable, weight and CRPT lookups made through
            // Functions, so later lookups of these kinds go to this project.
            Functions.SetFieldResolver(m_resolver);
            Functions.SetVariableResolver(m_resolver);
            Functions.SetWeightResolver(m_resolver);
            Functions.SetCRPTResolver(m_resolver);
            m_registrator = new Registrator(m_project);
            m_journal = journal;
            m_stateSaver = stateSaver;

            m_currentNumberOfCopies = m_project.ProjectSettings.PortionRepeats;
        }

        /// <summary>
        /// Buttons take rows 1, 2 and 5 and labels rows 3 and 4 of column 1; the start-up prompts
        /// are queued on the event loop so they run once the form is shown rather than inside
        /// layout building.
        /// </summary>
        protected override void BuildLayout(FormLayoutBuilder builder)
        {
            m_productButton = builder
                .AddButton(1, 1);
            m_productButton.Click += ProductButton_OnClick;
            m_requiredLabelsButton = builder
                .AddButton(2, 1);
            m_requiredLabelsButton.Click += RequiredLabelsButton_OnClick;
            m_numberOfCopiesLabel = builder
                .AddLabel(3, 1);
            m_needToPrintLabel = builder
                .AddLabel(4, 1);
            m_startPauseButton = builder
                .AddButton(5, 1);
            m_startPauseButton.Click += StartPauseButton_OnClick;
            UpdateLabels();

            EventLoop.InvokeAsync(
                delegate
                {
                    // The operator is chosen only when operator selection is enabled and at least
                    // one operator row exists; auto variables of pallet, box and portion are then
                    // prompted in that order and the state is saved.
                    if (m_project.ProjectSettings.OperatorEnabled
                        && m_project.DataSet.Tables["Operators"].Rows.Count > 0)
                    {
                        SelectOperatorForm.Show(this, m_project);
                        UpdateOperatorVariables();
                    }

                    UpdateContainterVariables();
                    UpdateBoxVariables();
                    UpdatePortionVariables();
                    m_stateSaver?.SaveState();
                }, true);
        }

        /// <summary>
        /// Scanner events are always consumed; a Left key opens the box menu, and every other
        /// event, the Left key included, returns false.
        /// </summary>
        protected override Boolean OnEvent(IEvent evt)
        {
            Logger.Trace(this.GetType().Name + ".OnEvent");

            if (evt is ScannerEvent)
            {
                OnScannered(((ScannerEvent)evt).Data);
                return true;
            }

            if (evt is KeyUpEvent && (evt as KeyUpEvent).Key == Keys.Left)
            {
                // Pausing before the dialog makes the printing loop stop after its current cycle
                // while the operator decides.
                if (m_state == CurrentState.Printing)
                {
                    m_state = CurrentState.Paused;
                }

                if (BusinessSolutions.Intermec.Gui.Forms.Dialog.ShowDialog(this,
                        "При изменении параметров\r\nмаркировка будет сброшена.\r\nПродолжить?", DialogButtons.OkCancel) != DialogResult.OK)
                {
                    // Cancelling leaves a paused batch paused; the start button resumes it with
                    // the remaining count unchanged.
                    return true;
                }

                var form = new BoxMenuForm(m_project, forceDisablePallets: true);
                Application.ExecLoop(form);
                Update();
                // Any change made in the menu restarts the batch: the state returns to Ready and
                // the full required count is due again, e.g. 12 required with 5 left becomes 12
                // left.
                if (form.OperatorUpdated || form.VariablesUpdated || form.CountersUpdated || form.TaraUpdated)
                {
                    m_state = CurrentState.Ready;
                    m_needToPrintLabels = m_requiredLabels;
                    m_stateSaver?.SaveState();
                    UpdateLabels();
                }
                // A new operator also needs the operator's auto variables entered before saving.
                if (form.OperatorUpdated)
                {
                    UpdateOperatorVariables();
                    m_stateSaver?.SaveState();
                }
            }

            return false;
        }

        /// <summary>
        /// The FTP command is checked before any product lookup; any other scan is treated as a
        /// product identifier, and a scan matching no product or the already selected one changes
        /// nothing.
        /// </summary>
        private void OnScannered(String data)
        {
            Logger.Trace(this.GetType().Name + ".OnScannered data " + data);

            if (data == Commands.UploadJournalByFTP)
            {
                // Обработка команды отправки файла журнала по FTP
                FTP.UploadJournalFileUsingFTP(this, "/home/user/.sp/log_batch.csv", true);
                return;
            }

            // object.Equals on the cell matches only a cell holding a string equal to the scan; a
            // DBNull cell never matches.
            var pr = m_project.DataSet.Tables["Products"].AsEnumerable().FirstOrDefault(x => x["Identifier"].Equals(data));
            Logger.Trace("BatchPrintingForm.OnScannered product " + (pr?["Name"].ToString() ?? "NotFound"));
            if ((pr != null) && (m_project.SelectedProduct != pr))
            {
                // Pausing first makes ConfirmChangeProduct see a non-Ready state and ask for
                // confirmation.
                if (m_state == CurrentState.Printing)
                {
                    m_state = CurrentState.Paused;
                    UpdateLabels();
                    BSLogs.Logger.Trace("Selecting product via scanner while printing, printing has been paused");
                }
                // If the change is refused, the state stays Paused.
                if (TrySetCurrentProduct(pr))
                {
                    m_state = CurrentState.Ready;
                    UpdateLabels();
                    BSLogs.Logger.Trace("Selected product has been changed");
                    return;
                }
            }
        }

        /// <summary>
        /// Only a Ready batch changes product silently; Printing, Paused and Stopped all ask, since
        /// a batch is under way.
        /// </summary>
        private bool ConfirmChangeProduct()
        {
            if (m_state == CurrentState.Ready)
            {
                return true;
            }
            return Dialog.ShowDialog(this, "Печать не завершена!\r\nСменить номенклатуру?", DialogButtons.OkCancel) == DialogResult.OK;
        }

        /// <summary>
        /// Always asks; the only caller uses it when the state is not Ready.
        /// </summary>
        private bool ConfirmChangeNeedToPrint()
        {
            return Dialog.ShowDialog(this, "Печать не завершена!\r\nСменить кол-во этикеток?", DialogButtons.OkCancel) == DialogResult.OK;
        }

        /// <summary>
        /// Returns false only when the operator refuses; on success the remaining count is reset
        /// and the portion tara and copy count follow the new product.
        /// </summary>
        private Boolean TrySetCurrentProduct(DataRow product)
        {
            if (!ConfirmChangeProduct())
            {
                Logger.Trace("Selecting product was not confirmed");
                return false;
            }

            m_needToPrintLabels = m_requiredLabels;
            m_project.SelectedProduct = product;
            if (m_project.SelectedProduct != null)
            {
                // A tara chosen for portions wins; otherwise the container whose Id equals the
                // product's IdContainerPortion is used, or null if none matches.
                m_project.SelectedTara = m_project.SelectedPortionTara ??
                    m_project.DataSet.Tables["Containers"].AsEnumerable().FirstOrDefault(
                        x => (int)x["Id"] == (int)m_project.SelectedProduct["IdContainerPortion"]);

                // The product's own copy count applies only if the column exists, the value is not
                // DBNull and it is at least 0; e.g. 3 gives three copies, while -1 keeps the
                // current count.
                if (m_project.DataSet.Tables["Products"].Columns.Contains("SPPrintCountField") &&
                    m_project.SelectedProduct["SPPrintCountField"] != DBNull.Value &&
                    (int)m_project.SelectedProduct["SPPrintCountField"] > -1)
                {
                    m_currentNumberOfCopies = (int)m_project.SelectedProduct["SPPrintCountField"];
                }
            }
            else
            {
                // With no product selected, copies fall back to the project's PortionRepeats.
                m_currentNumberOfCopies = m_project.ProjectSettings.PortionRepeats;
            }

            return true;
        }

        /// <summary>
        /// Reads shared state and writes controls; the printing thread calls it only through
        /// EventLoop.InvokeAsync.
        /// </summary>
        private void UpdateLabels()
        {
            m_productButton.Text = m_project.SelectedProduct?["Name"].ToString()
                                   ?? "Номенклатура не выбрана";
            m_requiredLabelsButton.Text = Button.FormatButton("Кол-во этикеток", m_requiredLabels?.ToString() ?? "Не указано");
            m_numberOfCopiesLabel.Text = Button.FormatButton("Кол-во копий", $"{m_currentNumberOfCopies}");
            // A null remaining count, i.e. no count entered yet, shows as empty text.
            m_needToPrintLabel.Text = Button.FormatButton("Осталось напечатать", m_needToPrintLabels?.ToString() ?? "");

            switch (m_state)
            {
                case CurrentState.Ready:
                    m_startPauseButton.Text = "НАЧАТЬ ПЕЧАТЬ";
                    break;
                case CurrentState.Printing:
                    m_startPauseButton.Text = "ПРИОСТАНОВИТЬ ПЕЧАТЬ";
                    break;
                // Stopped and Paused share one caption because resuming from either keeps the
                // remaining count.
                case CurrentState.Stopped:
                case CurrentState.Paused:
                    m_startPauseButton.Text = "ПРОДОЛЖИТЬ ПЕЧАТЬ";
                    break;
            }
        }

        private void StartPauseButton_OnClick(Object sender, EventArgs e)
        {
            switch (m_state)
            {
                case CurrentState.Ready:
                    // Only a start from Ready reloads the remaining count; resuming continues from
                    // where the batch stopped.
                    m_needToPrintLabels = m_requiredLabels;
                    m_state = CurrentState.Printing;
                    break;
                case CurrentState.Printing:
                    m_state = CurrentState.Paused;
                    break;
                case CurrentState.Stopped:
                case CurrentState.Paused:
                    m_state = CurrentState.Printing;
                    break;
            }
            UpdateLabels();

            if (m_state == CurrentState.Printing)
            {
                // A previous printing thread may still be running its current cycle after a pause;
                // the new thread waits for it, which keeps two threads from printing and registering
                // at the same time and leaves this thread free for the dialogs of that cycle. The
                // remaining count is taken once the previous thread has counted its last label.
                var previousThread = m_printingThread;
                try
                {
                    // Built on the UI thread before any thread exists, since it may show the
                    // copies prompt and may throw ConstraintException; in that case no new thread
                    // is started and m_printingThread keeps its previous value.
                    var parameters = MakePrintingThreadParameters();
                    m_printingThread = new Thread(() =>
                    {
                        previousThread?.Join();
                        parameters.RequiredLabels = m_needToPrintLabels.Value;
                        PrintingThread(parameters);
                    });
                    m_printingThread.Start();
                    m_printingThread.Name = "Batch Printing";
                }
                catch (ConstraintException exp)
                {
                    Logger.Error(exp);
                    // Stopped makes the button offer to continue, so a retry after fixing the
                    // cause keeps the remaining count.
                    m_state = CurrentState.Stopped;
                    UpdateLabels();

                    Dialog.ShowDialog(this, exp.Message);
                }
            }
        }

        /// <summary>
        /// Asks for copies if configured, clamps them, resolves the three label templates and
        /// captures the remaining count, throwing ConstraintException when a product, type,
        /// template or count is missing.
        /// </summary>
        private PrintingThreadParameters MakePrintingThreadParameters()
        {
            int numberOfCopies = m_currentNumberOfCopies;
            if (Settings.Instance.AskNumberOfCopies)
            {
                var newNumberOfCopies = NumericInputForm.GetDecimal(this, NumberOfCopiesCaption, m_currentNumberOfCopies);
                // The decimal cast truncates toward zero, so 2.7 gives 2 copies.
                numberOfCopies = (Int32)newNumberOfCopies;
            }
            // Zero or negative input, e.g. 0 or -2, becomes 1 copy.
            m_currentNumberOfCopies = numberOfCopies < 1 ? 1 : numberOfCopies;

            // All three templates must exist even if box or pallet closing never happens, because
            // each lookup throws when its template is missing.
            var labelTemplate = GetLabel("portion");
            var labelTemplateBox = GetLabel("box");
            var labelTemplatePallet = GetLabel("container");
            // Checked after the templates, so a missing product or template is reported before a
            // missing count.
            if (!m_needToPrintLabels.HasValue)
            {
                throw new ConstraintException("Не указано кол-во этикеток!");
            }

            return new PrintingThreadParameters()
            {
                LabelTemplate = labelTemplate,
                LabelTemplateBox = labelTemplateBox,
                LabelTemplatePallet = labelTemplatePallet,
                NumberOfCopies = m_currentNumberOfCopies,
                RequiredLabels = m_needToPrintLabels.Value
            };
        }

        /// <summary>
        /// Each cycle prints one portion and then checks whether a box and then a pallet must be
        /// closed; e.g. with 5 required, five cycles that succeed bring RequiredLabels to 0 and end
        /// the loop.
        /// </summary>
        private void PrintingThread(PrintingThreadParameters parameters)
        {
            // The loop checks the shared state before each cycle, so a pause or stop set by the UI
            // thread takes effect only after the current portion, box and pallet steps finish. A
            // failure sets Stopped, which also ends the loop, and so does a newer printing thread
            // started meanwhile (it goes on once this one ends).
            while (parameters.RequiredLabels > 0 && m_state == CurrentState.Printing
                   && m_printingThread == Thread.CurrentThread)
            {
                // Each step logs its own failure inside its logging scope and rethrows, so the
                // handlers below only set the state and show the message.
                try
                {
                    using (Logger.InScope("Portion"))
                    {
                        try
                        {
                            Portion(parameters);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex);
                            throw;
                        }
                    }
                    using (Logger.InScope("Box"))
                    {
                        try
                        {
                            Box(parameters);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex);
                            throw;
                        }
                    }
                    using (Logger.InScope("Pallet"))
                    {
                        try
                        {
                            Pallet(parameters);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex);
                            throw;
                        }
                    }
                }
                catch (Print.PrintException exp)
                {
                    // Setting Stopped on this thread ends the loop at its next check; the dialog
                    // is posted to the event loop, as is every UI update made from this thread.
                    m_state = CurrentState.Stopped;
                    EventLoop.InvokeAsync(() =>
                    {
                        UpdateLabels();
                        // Printer failures report the printer's PrintState; the following handlers
                        // report an error code, the constraint's message or a generic message with
                        // the exception text.
                        Dialog.ShowDialog(this, $"Ошибка печати!\r\nКод ошибки {exp.PrintState}");
                    });
                }
                catch (GeneralException exp)
                {
                    m_state = CurrentState.Stopped;
                    EventLoop.InvokeAsync(() =>
                    {
                        UpdateLabels();
                        Dialog.ShowDialog(this, $"Ошибка печати!\r\nКод ошибки {exp.ErrorCode}");
                    });
                }
                catch (ConstraintException exp)
                {
                    m_state = CurrentState.Stopped;
                    EventLoop.InvokeAsync(() =>
                    {
                        UpdateLabels();
                        Dialog.ShowDialog(this, exp.Message);
                    });
                }
                catch (Exception exp)
                {
                    m_state = CurrentState.Stopped;
                    EventLoop.InvokeAsync(() =>
                    {
                        UpdateLabels();
                        Dialog.ShowDialog(this, "Ошибка печати!\r\n" + exp.Message);
                    });
                }
            }

            // A batch printed to its end is done, so the next start begins a new batch and a
            // product change needs no confirmation.
            if (parameters.RequiredLabels <= 0 && m_state == CurrentState.Printing)
            {
                m_state = CurrentState.Ready;
                // The batch finished here, so the button text and the remaining count are
                // refreshed on the UI thread.
                EventLoop.InvokeAsync(UpdateLabels);
            }
        }

        /// <summary>
        /// Registers a zero-weight portion against the portion tara before printing and cancels
        /// that registration if printing throws, so a failed print is neither counted nor
        /// journaled.
        /// </summary>
        private void Portion(PrintingThreadParameters parameters)
        {
            // Weight is reset to zero because batch labels carry no measured weight, matching the
            // 0 passed to RegisterPortion.
            m_resolver.SetWeight(0m);
            m_project.SelectedTara = m_project.SelectedPortionTara ??
                m_project.DataSet.Tables["Containers"].AsEnumerable().FirstOrDefault(
                    x => (int)x["Id"] == (int)m_project.SelectedProduct["IdContainerPortion"]);
            var portion = m_registrator.RegisterPortion(0m);
            try
            {
                Print.Engine.Instance.Print(parameters.LabelTemplate,
                    parameters.LabelTemplate.CalculateLabelItemValues(), parameters.NumberOfCopies);
            }
            catch (Exception)
            {
                m_registrator.Cancel(portion);
                throw;
            }

            // This decrements the thread's own copy of the count and the form's m_needToPrintLabels
            // together, here, so a thread started next takes the count as it is now.
            parameters.RequiredLabels--;
            m_needToPrintLabels = m_needToPrintLabels - 1;
            // One Ok journal record is written per printed portion, after the counts have been
            // decremented and before the state is saved.
            m_journal.AddRecord(JournalRecordStatus.Ok);
            m_stateSaver?.SaveState();

            EventLoop.InvokeAsync(() =>
            {
                UpdateLabels();
            });
        }

        /// <summary>
        /// Closes a box only when the product has a positive portion limit and the registrator's
        /// PortionCount has reached it; e.g. a limit of 10 closes after the tenth portion.
        /// </summary>
        private void Box(PrintingThreadParameters parameters)
        {
            if (!m_project.DataSet.Tables["Products"].Columns.Contains("SPPortionCountField"))
            {
                return;
            }
            // The column exists at this point, and its value is read as an int and compared as a
            // decimal.
            var portionLimitInBox = (decimal)(int)m_project.SelectedProduct["SPPortionCountField"];

            if (!(portionLimitInBox > 0m && m_registrator.PortionCount >= portionLimitInBox))
            {
                return;
            }

            // With boxes disabled, a warning is logged and the same check runs again after the
            // next portion.
            if (!m_project.ProjectSettings.BoxEnabled)
            {
                Logger.Warning("the command was aborted due to Project Settings");
                return;
            }

            // The confirmation runs on the UI thread while this thread blocks on the answer; a
            // refusal leaves the box open and the check repeats after the next portion.
            if (!Settings.Instance.FastBoxClosing && EventLoop.InvokeForResult(() =>
                    BusinessSolutions.Intermec.Gui.Forms.Dialog.ShowDialog(this,
                        "Закрыть ящик?", DialogButtons.OkCancel)) != DialogResult.OK)
            {
                return;
            }

            m_project.SelectedTara = m_project.SelectedBoxTara
                ?? m_project.DataSet.Tables["Containers"].AsEnumerable().FirstOrDefault(x =>
                    (int)x["Id"] == (int)m_project.SelectedProduct["IdContainerBox"]);
            // The close is begun, the box label printed BoxRepeats times, and the close committed
            // only after printing succeeds; a print failure cancels the box and rethrows.
            var box = m_registrator.BeginCloseBox();
            try
            {
                Print.Engine.Instance.Print(parameters.LabelTemplateBox,
                    parameters.LabelTemplateBox.CalculateLabelItemValues(),
                    m_project.ProjectSettings.BoxRepeats);
            }
            catch (Exception)
            {
                m_registrator.Cancel(box);
                throw;
            }
            m_journal.AddRecord(JournalRecordStatus.CreateBox);
            m_registrator.CommitCloseBox(box);
            m_stateSaver?.SaveState();

            // The editors are shown synchronously on the UI thread, so printing waits until the
            // operator has filled in the new portion and box variables.
            UpdatePortionVariables();
            UpdateBoxVariables();
        }

        /// <summary>
        /// Closes a pallet only when pallets are enabled, the product has a box-count column and
        /// the registrator's BoxCount equals that value exactly; e.g. a value of 4 closes after the
        /// fourth box.
        /// </summary>
        private void Pallet(PrintingThreadParameters parameters)
        {
            if (!(m_project.ProjectSettings.ContainerEnabled
                  && m_project.DataSet.Tables["Products"].Columns.Contains("SPBoxCountField") &&
                  m_registrator.BoxCount == (decimal)(int)m_project.SelectedProduct["SPBoxCountField"]))
            {
                return;
            }

            // Without fast closing, the operator confirms on the UI thread while this thread
            // waits; declining leaves the pallet open.
            if (!Settings.Instance.FastPalletClosing && EventLoop.InvokeForResult(() =>
                    BusinessSolutions.Intermec.Gui.Forms.Dialog.ShowDialog(this,
                        "Закрыть палету?", DialogButtons.OkCancel)) != DialogResult.OK)
            {
                Logger.Warning("the command was aborted due to user selection, batch printing is paused");
                return;
            }

            m_project.SelectedTara = m_project.SelectedContainerTara
                                     ?? m_project.DataSet.Tables["Containers"].AsEnumerable().FirstOrDefault(
                                         x => (int) x["Id"] ==
                                              (int) m_project.SelectedProduct["IdContainerPallet"]);
            // Same begin, print, commit sequence as for a box, using ContainerRepeats copies and
            // cancelling the pallet on failure.
            var container = m_registrator.BeginClosePallet();
            try
            {
                Print.Engine.Instance.Print(parameters.LabelTemplatePallet,
                    parameters.LabelTemplatePallet.CalculateLabelItemValues(),
                    m_project.ProjectSettings.ContainerRepeats);
            }
            catch (Exception)
            {
                m_registrator.Cancel(container);
                throw;
            }
            m_journal.AddRecord(JournalRecordStatus.CreateContainer);
            m_registrator.CommitCloseContainter(container);
            m_stateSaver?.SaveState();
            // Closing a pallet starts a new portion, box and pallet, so auto variables of all
            // three are prompted in turn.
            UpdatePortionVariables();
            UpdateBoxVariables();
            UpdateContainterVariables();
        }

        /// <summary>
        /// Only Auto-scoped variables are prompted, through InvokeSync so the printing thread can
        /// call this and blocks until the editor closes; with none, nothing is shown.
        /// </summary>
        private void UpdatePortionVariables()
        {
            var vars = m_project.PortionVariables.Where(x => x.Scope == VariableScope.Auto).ToList();
            if (vars.Any())
            {
                EventLoop.InvokeSync(() => VariableCollectionEditorForm.Show(this,
                    "ПОРЦИЯ", vars));
            }
        }

        private void UpdateBoxVariables()
        {
            var vars = m_project.BoxVariables.Where(x => x.Scope == VariableScope.Auto).ToList();
            if (vars.Any())
            {
                EventLoop.InvokeSync(() => VariableCollectionEditorForm.Show(this,
                    "ЯЩИК", vars));
            }
        }

        private void UpdateContainterVariables()
        {
            var vars = m_project.ContainterVariables.Where(x => x.Scope == VariableScope.Auto).ToList();
            if (vars.Any())
            {
                EventLoop.InvokeSync(() => VariableCollectionEditorForm.Show(this,
                    "ПАЛЕТА", vars));
            }
        }

        /// <summary>
        /// In Ready the count is entered directly; otherwise printing is paused and the change
        /// confirmed first. The new value restarts the batch, e.g. entering 20 with 7 left makes 20
        /// left.
        /// </summary>
        private void RequiredLabelsButton_OnClick(Object sender, EventArgs e)
        {
            if (m_state != CurrentState.Ready)
            {
                if (m_state == CurrentState.Printing)
                {
                    m_state = CurrentState.Paused;
                    BSLogs.Logger.Trace("Changing required count while printing, printing has been paused");
                    UpdateLabels();
                }
                if (!ConfirmChangeNeedToPrint())
                {
                    BSLogs.Logger.Trace("Changing required count was not confirmed");
                    return;
                }
            }
            // The prompt starts at the current count, or 1 when none has been entered, and the
            // decimal result is truncated to an int.
            m_requiredLabels = (Int32)NumericInputForm.GetDecimal(this,
                NumberOfLabels, m_requiredLabels ?? 1);
            m_needToPrintLabels = m_requiredLabels;
            m_state = CurrentState.Ready;
            UpdateLabels();
            BSLogs.Logger.Trace("Required count has been changed");
        }

        /// <summary>
        /// A running batch is paused before the list opens; if the list is cancelled or the same
        /// product is picked, the batch stays paused.
        /// </summary>
        private void ProductButton_OnClick(Object sender, EventArgs e)
        {
            if (m_state == CurrentState.Printing)
            {
                m_state = CurrentState.Paused;
                UpdateLabels();
                BSLogs.Logger.Trace("Selecting product via button while printing, printing has been paused");
            }

            var row = ((ProductListViewItem)ListViewForm.Show(this, SelectProductListViewForm.Create(m_project)))?.DataRow;
            if ((row != null) && (row != m_project.SelectedProduct) && TrySetCurrentProduct(row))
            {
                m_state = CurrentState.Ready;
                UpdateLabels();
                BSLogs.Logger.Trace("Selected product has been changed");
                return;
            }
        }

        /// <summary>
        /// Template names are the product type's Id, an underscore and the postfix; e.g. type Id 3
        /// with "box" looks up "3_box".
        /// </summary>
        private LabelTemplate GetLabel(String labelPostfix)
        {
            if (m_project.SelectedProduct == null)
            {
                throw new ConstraintException("Номенклатура не выбрана!");
            }

            var productType = m_project.DataSet.Tables["ProductTypes"].Rows.OfType<DataRow>()
                .FirstOrDefault(r => r["Id"].Equals(m_project.SelectedProduct["IdProductType"]));
            if (productType == null)
            {
                throw new ConstraintException("Не указан тип номенклатуры!");
            }

            var labelName = $"{productType["Id"]}_{labelPostfix}";
            var labelTemplate = m_project.Labels.FirstOrDefault(lbl => lbl.Name == labelName);
            if (labelTemplate == null)
            {
                throw new ConstraintException("Не найден макет этикетки!");
            }

            return labelTemplate;
        }
        /// <summary>
        /// The base class may veto first; then printing is paused and the operator confirms.
        /// Declining keeps the form open and the batch paused.
        /// </summary>
        protected override bool OnClosing()
        {
            if (!base.OnClosing())
            {
                return false;
            }

            if (m_state == CurrentState.Printing)
            {
                m_state = CurrentState.Paused;
                UpdateLabels();
            }

            if (BusinessSolutions.Intermec.Gui.Forms.Dialog.ShowDialog(this,
                    "Выйти в главное меню?", DialogButtons.OkCancel) != DialogResult.OK)
            {
                return false;
            }

            // Waits for the printing thread to finish its current cycle, so no printing continues
            // once the form has closed.
            m_printingThread?.Join();
            return true;
        }

        /// <summary>
        /// Calls the editor directly rather than through the event loop; both callers run on the UI
        /// thread.
        /// </summary>
        private void UpdateOperatorVariables()
        {
            var vars = m_project.OperatorVariables.Where(x => x.Scope == VariableScope.Auto).ToList();
            if (vars.Any())
            {
                VariableCollectionEditorForm.Show(this, "ОПЕРАТОР", vars);
            }
        }
    }
}
