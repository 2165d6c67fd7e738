/*
 * Drives a packing station screen that registers weighed portions, closes boxes and pallets,
 * prints a label for each step, and lets the operator reprint or undo the last step. Input comes
 * from on-screen buttons, the Enter and Menu keys, scanner data and an external keyboard
 * processor, and it funnels into the portion, box, pallet, repeat and cancel commands. The
 * portion, box and pallet commands first register or begin an item in the Registrator, then print,
 * and cancel that item if printing fails. Only after a successful print do they add a journal
 * record and save state. Scale readings pass through OnWeightChanged into the weight processor,
 * which can start a registration by itself, and a registered portion can cascade into closing the
 * box, which can cascade into closing the pallet.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using BSLogs;
using BusinessSolutions.Intermec.Gui;
using BusinessSolutions.Intermec.Gui.Controls;
using BusinessSolutions.Intermec.Gui.Events;
using BusinessSolutions.Intermec.Gui.Forms;
using Common;
using Common.Extensions;
using Common.ExternalKeyboardBoxFormProcessors;
using Common.WeightProcessors;

namespace SimplePackingPrinter
{
	public class BoxForm : Form
	{
		/// <summary>
		/// Controls stay null until BuildLayout creates them, and some are created only when a
		/// scale, box or container support is configured; this is why UpdateBoxFormLabels
		/// null-checks each label.
		/// </summary>
		private Button m_product;
		private Button m_closeBox;
		private Button m_cancel;
		private Label m_currentWeight;
		private Label m_sumWeight;
		private Label m_boxInfo;
		private Label m_palletInfo;
		private Button m_print;
		private Button m_repeat;

		/// <summary>
		/// The commands below change SelectedProduct, SelectedTara and the other selections on this
		/// shared project, and the Resolver and Registrator are built from the same instance.
		/// </summary>
		private readonly Project m_project;
		private readonly Resolver m_resolver;
		private readonly Registrator m_registrator;
		private readonly StateSaver m_stateSaver;
		private Journal m_journal;
		/// <summary>
		/// Read once in the constructor, so a later change to Settings has no effect on an open
		/// form.
		/// </summary>
		private readonly bool m_printByStable;
		private readonly bool m_printOnScanner;
		private readonly IWeightProcessor m_weightProcessor;
		private readonly IExternalKeyboardBoxFormProcessor m_externalKeyboardBoxFormProcessor;

		private const string NumberOfCopiesCaption = "Введите кол-во копий";

		/// <summary>
		/// Set when the weight processor asks to print and cleared after the queued registration
		/// finishes, so only one processor-driven registration is pending at a time.
		/// </summary>
		private bool m_isPrintingDueWeightProcessor;
		/// <summary>
		/// Default for the copies prompt in RepeatCommand; it starts at 1 and keeps whatever the
		/// operator last entered.
		/// </summary>
		private int m_lastEnteredNumberOfCopies = 1;

		public BoxForm(Project project, Journal journal, StateSaver stateSaver)
		{
			m_project = project;
			Caption = m_project.Name;
			m_stateSaver = stateSaver;

			// The same resolver instance serves all four formula resolver hooks;
			// RegisterPortionCommand later sets the portion weight on it before registering and
			// printing.
			m_resolver = new Resolver(m_project);
			Common.Formula.Functions.SetFieldResolver(m_resolver);
			Common.Formula.Functions.SetVariableResolver(m_resolver);
			Common.Formula.Functions.SetWeightResolver(m_resolver);
			Common.Formula.Functions.SetCRPTResolver(m_resolver);

			m_printByStable = Settings.Instance.PrintByStable;
			m_printOnScanner = Settings.Instance.PrintOnScanner;

			m_externalKeyboardBoxFormProcessor = new ExternalKeyboardBoxFormProcessor();
			m_externalKeyboardBoxFormProcessor.CommandEvent += OnKeyEvent;

			m_registrator = new Registrator(m_project);
			Print.Engine.Instance.ClearCache();

			// The Guid constructor throws on a null or malformed string, so an unusable ScaleId
			// becomes Guid.Empty, and the processor is then chosen by the WeightProcessor setting.
			Guid scaleId;
			try
			{
				scaleId = new Guid(Settings.Instance.ScaleId);
			}
			catch (Exception)
			{
				scaleId = Guid.Empty;
			}

			// These two scale plugins always get the revision-based processor, whatever the
			// WeightProcessor setting says.
			if (scaleId != Guid.Empty &&
			    (scaleId.Equals(BSScaleLib.ScalePlugins.MassaK_PTB.Scale.Guid) || scaleId.Equals(BSScaleLib.ScalePlugins.CAS_PB.Scale.Guid)))
			{
				m_weightProcessor = new RevisionBasedWeightProcessor();
			}
			else
			{
				switch (Settings.Instance.WeightProcessor)
				{
					case Settings.WeightProcessors.Bizerba:
						m_weightProcessor = new BizerbaLikeWeightProcessor(Settings.Instance.MinStableWeight);
						break;
					case Settings.WeightProcessors.LessThanMinimum:
						m_weightProcessor = new LessThanMinimumWeightProcessor(Settings.Instance.MinStableWeight);
						break;
					// Any WeightProcessor value other than the two above, including future ones,
					// falls back to requiring a zero weight between prints.
					default:
						m_weightProcessor = new ZeroWeightRequiredProcessor(Settings.Instance.MinStableWeight);
						break;
				}
			}

			// Without PrintByStable the processor's Print event has no handler here, so labels
			// print only on an explicit command.
			if (m_printByStable)
				m_weightProcessor.Print += OnWeightProcessor_Print;

			Logger.Trace(m_weightProcessor.GetType().Name + " has been initialized");

			// Only processors that implement IWasNullNotifier can beep; for the others the Beeper
			// setting does nothing.
			if (Settings.Instance.Beeper)
			{
				var notifier = m_weightProcessor as IWasNullNotifier;
				if (notifier != null)
					notifier.WasNull += WasNull;
			}

			m_journal = journal;

			// Preselects the first product row; if the table is empty, the project's existing
			// selection is left as it was.
			var firstProduct = m_project.DataSet.Tables["Products"].AsEnumerable().FirstOrDefault();
			if (firstProduct != null)
				m_project.SelectedProduct = firstProduct;
		}

		/// <summary>
		/// Keyboard Cancel and CloseBox pass skipDialog = true, so they act without asking for
		/// confirmation. Print uses the processor's current weight, or 0 when it has none, and the
		/// range check in RegisterPortionCommand decides whether that weight is accepted.
		/// </summary>
		private void OnKeyEvent(object sender, ExternalKeyboardBoxFormProcessorArgs e)
		{
			Logger.Trace($"Keyboard event. Action {e.Action}, Value {e.BufferisedString}");
			switch (e.Action)
			{
				case ExternalKeyboardBoxFormProcessorActions.Cancel:
					CancelCommand(true);
					return;
				case ExternalKeyboardBoxFormProcessorActions.CloseBox:
					CloseBoxCommand(true);
					return;
				case ExternalKeyboardBoxFormProcessorActions.Print:
					RegisterPortionCommand(m_weightProcessor.Weight?.Weight ?? 0.0m);
					return;
				case ExternalKeyboardBoxFormProcessorActions.ProductSelect:
					ProcessInputCommand(e.BufferisedString);
					return;
				case ExternalKeyboardBoxFormProcessorActions.Repeat:
					RepeatCommand();
					return;
				default:
					Logger.Warning($"Unknown keyboard action {e.Action} was skipped");
					return;
			}
		}

		/// <summary>
		/// EnableRaisingEvents must be set for Exited to fire; BeeperExited then closes the Process
		/// object so each beep does not leave it open.
		/// </summary>
		private void WasNull(object sender, EventArgs e)
		{
			var beeper = new Process { EnableRaisingEvents = true, StartInfo = { FileName = "/usr/bin/beep" } };
			beeper.Exited += BeeperExited;
			beeper.Start();
		}

		private void BeeperExited(object sender, EventArgs e)
		{
			((Process)sender).Close();
		}

		/// <summary>
		/// The four Update*Variables methods open the editor only for variables with Input scope,
		/// and show nothing when there are none. The commands call them after a successful step so
		/// the operator can enter values for the next portion, box or pallet.
		/// </summary>
		private void UpdatePortionVariables()
		{
			var variables = m_project.PortionVariables.Where(x => x.Scope == VariableScope.Input).ToList();
			if (variables.Any())
				VariableCollectionEditorForm.Show(this, "ПОРЦИЯ", variables);
		}

		private void UpdateBoxVariables()
		{
			var variables = m_project.BoxVariables.Where(x => x.Scope == VariableScope.Input).ToList();
			if (variables.Any())
				VariableCollectionEditorForm.Show(this, "ЯЩИК", variables);
		}

		private void UpdateContainterVariables()
		{
			var variables = m_project.ContainterVariables.Where(x => x.Scope == VariableScope.Input).ToList();
			if (variables.Any())
				VariableCollectionEditorForm.Show(this, "ПАЛЕТА", variables);
		}

		private void UpdateOperatorVariables()
		{
			var variables = m_project.OperatorVariables.Where(x => x.Scope == VariableScope.Input).ToList();
			if (variables.Any())
				VariableCollectionEditorForm.Show(this, "ОПЕРАТОР", variables);
		}

		/// <summary>
		/// If the processor fires twice before the event loop has run the first registration, the
		/// second weight is logged and dropped, not queued.
		/// </summary>
		private void OnWeightProcessor_Print(object sender, WeightProcessorPrintEventArgs e)
		{
			if (!m_isPrintingDueWeightProcessor)
			{
				Logger.Info($"Weight processor has resistered weight {e.Weight?.Weight}");
				m_isPrintingDueWeightProcessor = true;
			}
			else
			{
				Logger.Warning($"Weight processor has resistered weight {e.Weight?.Weight}, " +
				               "but the weight has been skipped because previous printing is not finished");
				return;
			}

			// The registration runs later on the event loop, not inside the weight processor's
			// callback. The flag is cleared once RegisterPortionCommand returns or throws.
			EventLoop.QueueMessage(new CallEvent(() =>
			{
				try
				{
					RegisterPortionCommand(e.Weight?.Weight ?? 0.0m);
				}
				finally
				{
					m_isPrintingDueWeightProcessor = false;
				}
			}), true);
		}

		/// <summary>
		/// The Print button uses the processor's latest weight, or 0 when none is known.
		/// </summary>
		private void OnPrint_Click(object sender, EventArgs args)
		{
			var weight = m_weightProcessor.Weight?.Weight ?? 0.0m;
			RegisterPortionCommand(weight);
		}

		private void OnRepeat_Click(object sender, EventArgs args)
		{
			RepeatCommand();
		}

		private void OnCancelButton_Click(object sender, EventArgs args)
		{
			CancelCommand(false);
		}

		private void OnCloseButton_Click(object sender, EventArgs args)
		{
			CloseBoxCommand(false);
		}

		/// <summary>
		/// A null result from the list keeps the current product. The button text is refreshed in
		/// every case.
		/// </summary>
		private void OnProductButton_Click(object sender, EventArgs args)
		{
			var selected = ListViewForm.Show(this, SelectProductListViewForm.Create(m_project));
			m_project.SelectedProduct = ((ProductListViewItem)selected)?.DataRow ?? m_project.SelectedProduct;
			UpdateProductButton();
		}

		/// <summary>
		/// Closes a pallet only when container support is on, the current box has no portions and
		/// the pallet holds at least one box. The confirmation is skipped when skipDialog or
		/// FastPalletClosing is set.
		/// </summary>
		private void ClosePalletCommand(bool skipDialog)
		{
			using (Logger.InScope($"{nameof(ClosePalletCommand)}, skipDialog = {skipDialog}"))
			{
				if (!m_project.ProjectSettings.ContainerEnabled)
				{
					Logger.Warning("the command was aborted due to Project Settings");
					return;
				}

				if (m_registrator.PortionCount != decimal.Zero)
				{
					Logger.Warning("the command was aborted because a box is not empty");
					Dialog.ShowDialog(this, "Сначала закройте ящик!", DialogButtons.Ok);
					return;
				}

				if (m_registrator.BoxCount == decimal.Zero)
				{
					Logger.Warning("the command was aborted because a pallet is empty");
					Dialog.ShowDialog(this, "Палета пуста!", DialogButtons.Ok);
					return;
				}

				if (!skipDialog && !Settings.Instance.FastPalletClosing &&
				    Dialog.ShowDialog(this, "Закрыть палету?", DialogButtons.YesNo) != DialogResult.Yes)
				{
					Logger.Warning("the command was aborted due to user selection");
					return;
				}

				// An explicitly chosen container tara wins; otherwise the Containers row whose Id
				// matches the product's IdContainerPallet is used, or null if none matches. Both
				// columns are cast to int.
				m_project.SelectedTara = m_project.SelectedContainerTara ??
				                         m_project.DataSet.Tables["Containers"].AsEnumerable()
					                         .FirstOrDefault(x => (int)x["Id"] == (int)m_project.SelectedProduct["IdContainerPallet"]);

				// The close is begun before printing and committed only after the label prints and
				// the journal records it; on a print error the begun item is cancelled instead.
				var item = m_registrator.BeginClosePallet();
				if (!PrintLabelOnPalletSafe())
				{
					m_registrator.Cancel(item);
					Logger.Warning("the command was aborted due printing error");
					return;
				}

				m_journal.AddRecord(JournalRecordStatus.Pallet);
				m_registrator.CommitCloseContainter(item);
				m_stateSaver?.SaveState();

				// After a pallet closes, portion, box and pallet input variables are asked for in
				// that order, then the counters on screen are refreshed.
				UpdatePortionVariables();
				UpdateBoxVariables();
				UpdateContainterVariables();
				UpdateBoxFormLabels();
			}
		}

		/// <summary>
		/// Needs box support and at least one portion in the box. Declining the confirmation
		/// returns without a log entry, unlike the other abort paths.
		/// </summary>
		private void CloseBoxCommand(bool skipDialog)
		{
			using (Logger.InScope($"{nameof(CloseBoxCommand)}, skipDialog = {skipDialog}"))
			{
				if (!m_project.ProjectSettings.BoxEnabled)
				{
					Logger.Warning("the command was aborted due to Project Settings");
					return;
				}

				if (m_registrator.PortionCount == decimal.Zero)
				{
					Logger.Warning("the command was aborted because a box is empty");
					Dialog.ShowDialog(this, "Ящик пуст!", DialogButtons.Ok);
					return;
				}

				if (!skipDialog && !Settings.Instance.FastBoxClosing &&
				    Dialog.ShowDialog(this, "Закрыть ящик?", DialogButtons.YesNo) != DialogResult.Yes)
				{
					return;
				}

				// Same tara rule as for pallets: an explicit box tara, otherwise the container
				// matching the product's IdContainerBox.
				m_project.SelectedTara = m_project.SelectedBoxTara ??
				                         m_project.DataSet.Tables["Containers"].AsEnumerable()
					                         .FirstOrDefault(x => (int)x["Id"] == (int)m_project.SelectedProduct["IdContainerBox"]);

				var item = m_registrator.BeginCloseBox();
				if (!PrintLabelOnBoxSafe())
				{
					m_registrator.Cancel(item);
					return;
				}

				m_journal.AddRecord(JournalRecordStatus.Box);
				m_registrator.CommitCloseBox(item);
				m_stateSaver?.SaveState();

				UpdatePortionVariables();
				UpdateBoxVariables();
				UpdateBoxFormLabels();

				// Cascades into closing the pallet when the product defines SPBoxCountField and
				// the committed box count equals it. For example, with 10 in that field,
				// committing the tenth box makes BoxCount 10 and closes the pallet. The check is
				// an exact equality, and the caller's skipDialog is passed on.
				if (m_project.ProjectSettings.ContainerEnabled &&
				    m_project.DataSet.Tables["Products"].Columns.Contains("SPBoxCountField") &&
				    m_registrator.BoxCount == (int)m_project.SelectedProduct["SPBoxCountField"])
				{
					ClosePalletCommand(skipDialog);
				}
			}
		}

		/// <summary>
		/// Looks up the label template, calculates its item values and prints the requested copies.
		/// Any exception is logged, shown to the operator and turned into false, so callers only
		/// need to cancel their pending item.
		/// </summary>
		private bool PrintSafe(string labelTemplateType, int repeats)
		{
			var printed = false;
			try
			{
				var label = GetLabel(labelTemplateType);
				Print.Engine.Instance.Print(label, label.CalculateLabelItemValues(), repeats);
				printed = true;
			}
			catch (Print.PrintException e)
			{
				Logger.Error(e);
				Dialog.ShowDialog(this, $"Ошибка печати!\r\nКод ошибки {e.PrintState}", DialogButtons.Ok);
			}
			catch (Intermec.Printer.GeneralException e)
			{
				Logger.Error(e);
				Dialog.ShowDialog(this, $"Ошибка печати!\r\nКод ошибки {e.ErrorCode}", DialogButtons.Ok);
			}
			catch (ConstraintException e)
			{
				Logger.Error(e);
				Dialog.ShowDialog(this, e.Message, DialogButtons.Ok);
			}
			catch (Exception e)
			{
				Logger.Error(e);
				Dialog.ShowDialog(this, "Ошибка печати!\r\n" + e.Message, DialogButtons.Ok);
			}

			return printed;
		}

		/// <summary>
		/// Box and pallet labels use the "box" and "container" template suffixes, with copy counts
		/// from the project settings.
		/// </summary>
		private bool PrintLabelOnBoxSafe()
		{
			return PrintSafe("box", m_project.ProjectSettings.BoxRepeats);
		}

		private bool PrintLabelOnPalletSafe()
		{
			return PrintSafe("container", m_project.ProjectSettings.ContainerRepeats);
		}

		private void UpdateProductButton()
		{
			var text = m_project.SelectedProduct?["Name"].ToString() ?? "Номенклатура не выбрана";
			m_product.Text = text;
		}

		/// <summary>
		/// Base is evaluated first, so the exit question is asked only when the base form allows
		/// closing.
		/// </summary>
		protected override bool OnClosing()
		{
			return base.OnClosing() &&
			       Dialog.ShowDialog(this, "Выйти в главное меню?", DialogButtons.YesNo) == DialogResult.Yes;
		}

		/// <summary>
		/// Menu opens BoxMenuForm in its own loop; when it returns, its flags decide the follow-up
		/// actions. Enter registers a portion at the current weight, and every other event goes to
		/// the base form.
		/// </summary>
		protected override bool OnInputEvent(InputEvent evt)
		{
			using (Logger.InScope($"{nameof(OnInputEvent)}, {nameof(evt)} = {evt}"))
			{
				var keyUp = evt as KeyUpEvent;
				if (keyUp != null && keyUp.Key == Keys.Menu)
				{
					Logger.Trace("calling BoxMenuForm form");
					var menu = new BoxMenuForm(m_project, false);
					Application.ExecLoop(menu);
					Update();

					if (menu.ClosePallet)
					{
						Logger.Trace("calling ClosePalletCommand");
						ClosePalletCommand(false);
					}

					if (menu.OperatorUpdated)
					{
						Logger.Trace("calling UpdateOperatorVariables");
						UpdateOperatorVariables();
					}

					// State is saved when any menu change flag is set; ClosePalletCommand above
					// already saves on its own success path.
					if (menu.OperatorUpdated || menu.CountersUpdated || menu.VariablesUpdated)
					{
						Logger.Trace("saving state");
						m_stateSaver?.SaveState();
					}

					return true;
				}

				if (keyUp != null && keyUp.Key == Keys.Enter)
				{
					Logger.Trace("calling RegisterPortionCommand");
					var weight = m_weightProcessor.Weight?.Weight ?? 0.0m;
					RegisterPortionCommand(weight);
					return true;
				}

				Logger.Trace("handling was passed to base");
				return base.OnInputEvent(evt);
			}
		}

		/// <summary>
		/// The template name is the product type Id, an underscore, then the suffix; for example,
		/// type Id 3 with "box" gives "3_box". Each missing piece throws a ConstraintException,
		/// which PrintSafe shows as a plain message.
		/// </summary>
		private Common.Label.LabelTemplate GetLabel(string labelPostfix)
		{
			if (m_project.SelectedProduct == null)
				throw new ConstraintException("Номенклатура не выбрана!");

			// Object.Equals on boxed values also compares their types, so the Id and IdProductType
			// columns must hold the same numeric type to match.
			var productType = m_project.DataSet.Tables["ProductTypes"].Rows.OfType<DataRow>()
				.FirstOrDefault(r => r["Id"].Equals(m_project.SelectedProduct["IdProductType"]));
			if (productType == null)
				throw new ConstraintException("Не указан тип номенклатуры!");

			var labelName = $"{productType["Id"]}_{labelPostfix}";
			var label = m_project.Labels.FirstOrDefault(lbl => lbl.Name == labelName);
			if (label == null)
				throw new ConstraintException("Не найден макет этикетки!");

			return label;
		}

		/// <summary>
		/// Looks up formula variables named for the minimum and maximum weight; a missing variable
		/// means no bound on that side. Both bounds are inclusive. For example, with min 0.5 and
		/// max 1.2, a weight of 1.2 passes and 1.25 is refused. A non-decimal formula result also
		/// refuses the weight.
		/// </summary>
		private bool CheckForPortionWeightInRange(decimal portionWeight)
		{
			try
			{
				var minVariable = m_project.PortionVariables.FirstOrDefault(x => x.Scope == VariableScope.Formula && x.Name == "Минимальный вес");
				if (minVariable != null)
				{
					var minValue = minVariable.Value;
					if (minValue == null || !(minValue is decimal))
						throw new ConstraintException($"Переменная \"{minVariable.Name}\"\r\nНеверная формула\r\nРезультат: \"{minValue}\"\r\nОжидается число");

					if (portionWeight < (decimal)minValue)
						throw new ConstraintException(string.Format("Вес {0:N3} меньше чем\r\nминимально допустимый {1:N3}", portionWeight, (decimal)minValue));
				}

				var maxVariable = m_project.PortionVariables.FirstOrDefault(x => x.Scope == VariableScope.Formula && x.Name == "Максимальный вес");
				if (maxVariable != null)
				{
					var maxValue = maxVariable.Value;
					if (maxValue == null || !(maxValue is decimal))
						throw new ConstraintException($"Переменная \"{maxVariable.Name}\"\r\nНеверная формула\r\nРезультат: \"{maxValue}\"\r\nОжидается число");

					if (portionWeight > (decimal)maxValue)
						throw new ConstraintException(string.Format("Вес {0:N3} больше чем\r\nмаксимально допустимый {1:N3}", portionWeight, (decimal)maxValue));
				}

				return true;
			}
			catch (ConstraintException e)
			{
				Logger.Error(e);
				Dialog.ShowDialog(this, "Ошибка!\r\n" + e.Message, DialogButtons.Ok);
				return false;
			}
		}

		/// <summary>
		/// A product's SPPrintCountField overrides PortionRepeats when the column exists, the value
		/// is not DBNull and it is at least 0. A value of -1 keeps the project default, and 0 is
		/// passed on as 0 copies.
		/// </summary>
		private bool PrintLabelOnPortionSafe()
		{
			var repeats = m_project.ProjectSettings.PortionRepeats;
			if (m_project.DataSet.Tables["Products"].Columns.Contains("SPPrintCountField") &&
			    m_project.SelectedProduct["SPPrintCountField"] != DBNull.Value &&
			    (int)m_project.SelectedProduct["SPPrintCountField"] > -1)
			{
				repeats = (int)m_project.SelectedProduct["SPPrintCountField"];
			}

			return PrintSafe("portion", repeats);
		}

		/// <summary>
		/// Checks the weight range, sets the weight on the resolver, chooses the tara, registers
		/// the portion, prints, then journals and saves. After that it may close the box.
		/// </summary>
		private void RegisterPortionCommand(decimal portionGrossWeight)
		{
			using (Logger.InScope($"{nameof(portionGrossWeight)}, {nameof(portionGrossWeight)} = {portionGrossWeight}"))
			{
				if (!CheckForPortionWeightInRange(portionGrossWeight))
				{
					Logger.Warning("the command was aborted because the weight doesn't fit in the range");
					return;
				}

				m_resolver.SetWeight(portionGrossWeight);

				// A scanned portion tara wins over the product's IdContainerPortion default.
				m_project.SelectedTara = m_project.SelectedPortionTara ??
				                         m_project.DataSet.Tables["Containers"].AsEnumerable()
					                         .FirstOrDefault(x => (int)x["Id"] == (int)m_project.SelectedProduct["IdContainerPortion"]);

				// Registration errors are shown and stop the command before anything is printed,
				// so there is no item to cancel.
				Registrator.RegistrationItem item;
				try
				{
					item = m_registrator.RegisterPortion(portionGrossWeight);
				}
				catch (Exception e)
				{
					Logger.Error("Exception is occured while registering portion", e);
					Dialog.ShowDialog(this, "Ошибка!\r\n" + e.Message, DialogButtons.Ok);
					return;
				}

				if (!PrintLabelOnPortionSafe())
				{
					m_registrator.Cancel(item);
					Logger.Warning("the command was aborted due to printing error");
					return;
				}

				Logger.Trace($"registered item {item}");
				m_journal.AddRecord(JournalRecordStatus.Portion);
				m_stateSaver?.SaveState();

				UpdatePortionVariables();
				UpdateBoxFormLabels();

				// The weight limit takes precedence: when this column exists the method returns
				// here and SPPortionCountField is never checked. For example, with a limit of
				// 10.000, a box at 9.8 plus a 0.5 portion reaches 10.3 and closes the box. A limit
				// of 0 or less disables the check.
				if (m_project.DataSet.Tables["Products"].Columns.Contains("SPPortionWeightField"))
				{
					var maxBoxWeight = (decimal)m_project.SelectedProduct["SPPortionWeightField"];
					if (maxBoxWeight > decimal.Zero && m_registrator.BoxWeight >= maxBoxWeight)
					{
						Logger.Info($"calling {nameof(CloseBoxCommand)} because BoxWeight ({m_registrator.BoxWeight}) has reached MaxBoxWeight ({maxBoxWeight})");
						// skipDialog is false here, so the box close asks for confirmation unless
						// FastBoxClosing is set.
						CloseBoxCommand(false);
					}
					return;
				}

				if (m_project.DataSet.Tables["Products"].Columns.Contains("SPPortionCountField"))
				{
					// The limit is read as int and widened to decimal to compare with
					// PortionCount; 0 or less disables the auto-close.
					decimal maxPortionsCount = (int)m_project.SelectedProduct["SPPortionCountField"];
					if (maxPortionsCount > decimal.Zero && m_registrator.PortionCount >= maxPortionsCount)
					{
						Logger.Info($"calling {nameof(CloseBoxCommand)} because PortionsCount ({m_registrator.PortionCount}) has reached MaxPortionsCount ({maxPortionsCount})");
						CloseBoxCommand(false);
					}
				}
			}
		}

		/// <summary>
		/// When AskNumberOfCopies is set, the entered decimal is truncated to int and remembered;
		/// for example, 2.7 gives 2 copies. The Reprint journal record is added only if RepeatLast
		/// does not throw.
		/// </summary>
		private void RepeatCommand()
		{
			using (Logger.InScope(nameof(RepeatCommand)))
			{
				var copies = 1;
				if (Settings.Instance.AskNumberOfCopies)
					copies = m_lastEnteredNumberOfCopies = (int)NumericInputForm.GetDecimal(this, NumberOfCopiesCaption, m_lastEnteredNumberOfCopies);

				try
				{
					Logger.Trace($"Printing {copies} copies of the last label");
					Print.Engine.Instance.RepeatLast(copies);
					m_journal.AddRecord(JournalRecordStatus.Reprint);
				}
				catch (Print.PrintException e)
				{
					Logger.Error(e, $"Failed to print. PS_{(int)e.PrintState}");
					Dialog.ShowDialog(this, $"Ошибка печати!\r\nКод ошибки PS_{(int)e.PrintState}", DialogButtons.Ok);
				}
				catch (Intermec.Printer.GeneralException e)
				{
					Logger.Error(e, $"Failed to print. EC_{e.ErrorCode}");
					Dialog.ShowDialog(this, $"Ошибка печати!\r\nКод ошибки EC_{e.ErrorCode}", DialogButtons.Ok);
				}
				catch (Exception e)
				{
					Logger.Error(e, "Failed to print");
					Dialog.ShowDialog(this, $"Ошибка печати!\r\n{e.GetType()}", DialogButtons.Ok);
				}
			}
		}

		/// <summary>
		/// Undoes the most recent registrator item, whether a portion, a box close or a pallet
		/// close. The journal gets its Repair record before the item is cancelled and state saved.
		/// A failure to clear the print drawing is only logged.
		/// </summary>
		private void CancelCommand(bool skipDialog)
		{
			using (Logger.InScope($"{nameof(CancelCommand)} skipDialog = {skipDialog}"))
			{
				var item = m_registrator.Last();
				if (item == null)
				{
					Logger.Warning("the command was aborted due to empty registartor");
					Dialog.ShowDialog(this, "Нет доступных\r\nдействий для отмены", DialogButtons.Ok);
					return;
				}

				if (!skipDialog)
				{
					string question;
					// The item is a portion if flagged so, otherwise a box, otherwise a pallet.
					// Its counts are shown plus one; for example, PortionCount 4 in BoxCount 1
					// asks about portion №5 in box №2.
					if (item.Portion)
					{
						if (m_project.ProjectSettings.BoxEnabled)
							question = string.Format("Отменить порцию №{0:N0}\r\nв ящике №{1:N0}?", item.PortionCount + decimal.One, item.BoxCount + decimal.One);
						else
							question = string.Format("Отменить порцию №{0:N0}?", item.PortionCount + decimal.One);
					}
					else if (item.Box)
					{
						if (m_project.ProjectSettings.ContainerEnabled)
							question = string.Format("Отменить закрытие\r\nящика №{0:N0} в палете №{1:N0}?", item.BoxCount + decimal.One, item.PalletCount + decimal.One);
						else
							question = string.Format("Отменить закрытие ящика №{0:N0}?", item.BoxCount + decimal.One);
					}
					else
					{
						question = string.Format("Отменить закрытие палеты №{0:N0}?", item.PalletCount + decimal.One);
					}

					if (Dialog.ShowDialog(this, question, DialogButtons.YesNo) != DialogResult.Yes)
					{
						Logger.Warning("the command was aborted due to user selection");
						return;
					}
				}

				m_journal.AddRecord(JournalRecordStatus.Repair);
				m_registrator.Cancel(item);
				m_stateSaver?.SaveState();

				try
				{
					Print.Engine.Instance.ClearDrawing();
				}
				catch (Exception e)
				{
					Logger.Error(e, "Failed to clear drawing.");
				}

				UpdateBoxFormLabels();
			}
		}

		/// <summary>
		/// Numbers shown are counts plus one, that is, the box or pallet currently being filled;
		/// for example, BoxCount 2 and PortionCount 5 show box №3 with 5 pieces.
		/// </summary>
		private void UpdateBoxFormLabels()
		{
			if (m_sumWeight != null)
				m_sumWeight.Text = $"Вес ящ.: {m_registrator.BoxWeight}";

			if (m_boxInfo != null)
				m_boxInfo.Text = $"Ящ. №{(int)m_registrator.BoxCount + 1}: {(int)m_registrator.PortionCount} шт.";

			if (m_palletInfo != null)
				m_palletInfo.Text = $"Палета № {(int)m_registrator.ContainerCount + 1}";
		}

		protected override void BuildLayout(Form.FormLayoutBuilder builder)
		{
			m_product = builder.AddButton(1, 1, 2);
			m_product.Click += OnProductButton_Click;
			UpdateProductButton();

			// The weight label exists only when a ScaleId is configured, and the box weight label
			// only when there is also box support.
			var hasScale = !string.IsNullOrEmpty(Settings.Instance.ScaleId);
			if (hasScale)
			{
				m_currentWeight = builder.AddLabel(2, 1, 1);
				m_currentWeight.Text = "Вес: ----- ";
				// Seeds the weight label with the last reading known to Program, so it does not
				// stay blank until the next scale event.
				OnWeightChanged(new WeightChangedEvent(Program.LastKnownWeightInfo));
			}

			m_print = builder.AddButton(4, 1, 1);
			m_print.Click += OnPrint_Click;
			m_print.Text = "[+] Порция";

			if (m_project.ProjectSettings.BoxEnabled)
			{
				if (hasScale)
					m_sumWeight = builder.AddLabel(2, 2, 1);

				m_boxInfo = builder.AddLabel(3, 2, 1);
				UpdateBoxFormLabels();

				m_closeBox = builder.AddButton(5, 1, 1);
				m_closeBox.Click += OnCloseButton_Click;
				m_closeBox.Text = "[*] Ящик";
			}

			if (m_project.ProjectSettings.ContainerEnabled)
			{
				m_palletInfo = builder.AddLabel(3, 1, 1);
				UpdateBoxFormLabels();
			}

			m_repeat = builder.AddButton(4, 2, 1);
			m_repeat.Click += OnRepeat_Click;
			m_repeat.Text = "[/] Повтор";

			m_cancel = builder.AddButton(5, 2, 1);
			m_cancel.Click += OnCancelButton_Click;
			m_cancel.Text = "[-] Отмена";

			// Queued on the event loop instead of run inside BuildLayout. The operator is asked
			// for only when operators are enabled and the table has rows, then pallet, box and
			// portion input variables are asked for and state is saved.
			EventLoop.InvokeAsync(() =>
			{
				if (m_project.ProjectSettings.OperatorEnabled && m_project.DataSet.Tables["Operators"].Rows.Count > 0)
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
		/// Returns true for the weight, scanner and external keyboard events it handles, and false
		/// for any other event.
		/// </summary>
		protected override bool OnEvent(IEvent evt)
		{
			var weightEvent = evt as WeightChangedEvent;
			if (weightEvent != null)
			{
				OnWeightChanged(weightEvent);
				return true;
			}

			var scannerEvent = evt as ScannerEvent;
			if (scannerEvent != null)
			{
				OnScannered(scannerEvent.Data);
				return true;
			}

			var keyboardEvent = evt as ExternalKeyboardEvent;
			if (keyboardEvent != null)
			{
				OnExternalKeyboardEvent(keyboardEvent.Key);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Each raw key byte goes to the processor, which raises CommandEvent, handled by
		/// OnKeyEvent, once it recognises an action.
		/// </summary>
		private void OnExternalKeyboardEvent(byte key)
		{
			m_externalKeyboardBoxFormProcessor.Process(key);
		}

		/// <summary>
		/// A null reading blanks the display and is not passed to the weight processor. Non-null
		/// readings show green when stable and red otherwise, and each one is fed to the processor,
		/// which may raise Print.
		/// </summary>
		private void OnWeightChanged(WeightChangedEvent weightEvent)
		{
			if (weightEvent.WeightInfo == null)
			{
				m_currentWeight.Text = "Вес: ---";
				m_currentWeight.Color = Color.White;
				return;
			}

			m_currentWeight.Text = $"Вес: {weightEvent.WeightInfo.Weight}";
			m_currentWeight.Color = weightEvent.WeightInfo.StableState == BSScaleLib.StableState.Stable ? Color.Green : Color.Red;
			m_weightProcessor.AddWeigth(weightEvent.WeightInfo);
		}

		/// <summary>
		/// Tries, in this order: fixed commands, operator identifiers, product identifiers, tara
		/// identifiers and a barcode with an embedded weight and product code. Input that matches
		/// none of them shows an error dialog. A box or pallet command scanned while that feature
		/// is off does not return, so it falls through to the identifier checks.
		/// </summary>
		private void ProcessInputCommand(string data)
		{
			if (data == Commands.CloseBox)
			{
				if (!m_project.ProjectSettings.BoxEnabled)
				{
					Logger.Warning("Scannered CLOSE_BOX_CMD, but BoxEnabled project setting is disabled");
				}
				else
				{
					Logger.Info("Scannered CLOSE_BOX_CMD");
					CloseBoxCommand(true);
					return;
				}
			}

			if (data == Commands.ClosePallet)
			{
				if (!m_project.ProjectSettings.ContainerEnabled)
				{
					Logger.Warning("Scannered CLOSE_PALLET_CMD, but ContainerEnabled project setting is disabled");
				}
				else
				{
					Logger.Info("Scannered CLOSE_PALLET_CMD");
					ClosePalletCommand(true);
					return;
				}
			}

			if (data == Commands.RepeatLast)
			{
				Logger.Info("Scannered REPEAT_LAST_LABEL_CMD");
				RepeatCommand();
				return;
			}

			if (data == Commands.RevertLast)
			{
				Logger.Info("Scannered REVERT_LAST_LABEL_CMD");
				// Unlike the keyboard Cancel, a scanned revert still asks for confirmation.
				CancelCommand(false);
				return;
			}

			if (data == Commands.UploadJournalByFTP)
			{
				FTP.UploadJournalFileUsingFTP(this, "/home/user/.sp/log.csv", true);
				return;
			}

			if (m_project.ProjectSettings.OperatorEnabled)
			{
				var operatorRow = m_project.DataSet.Tables["Operators"].AsEnumerable()
					.FirstOrDefault(x => x["Identifier"].Equals(data));
				if (operatorRow != null)
				{
					Logger.Info("Scannered Operator Identifier");
					m_project.SelectedOperator = operatorRow;
					UpdateOperatorVariables();
					m_stateSaver?.SaveState();
					return;
				}
			}

			// Selecting a product by scan refreshes the button. With PrintOnScanner set, it also
			// registers a portion at once at the current processor weight.
			var productRow = m_project.DataSet.Tables["Products"].AsEnumerable()
				.FirstOrDefault(x => x["Identifier"].Equals(data));
			if (productRow != null)
			{
				Logger.Info("Scannered Product Identifier");
				m_project.SelectedProduct = productRow;
				UpdateProductButton();
				if (m_printOnScanner)
				{
					var weight = m_weightProcessor.Weight?.Weight ?? 0.0m;
					RegisterPortionCommand(weight);
				}
				return;
			}

			var taraRow = m_project.DataSet.Tables["Containers"].AsEnumerable()
				.FirstOrDefault(x => x["Identifier"].Equals(data));
			if (taraRow != null)
			{
				Logger.Info("Scannered Tara Identifier");
				// A scanned tara is stored as the portion tara, which RegisterPortionCommand
				// prefers over the product's default.
				m_project.SelectedPortionTara = taraRow;
				return;
			}

			// Positions are 1-based. requiredLength is the furthest end of the two fields, and the
			// barcode must be strictly longer than that. For example, code at 2 with length 6 ends
			// at 7, and weight at 8 with length 5 ends at 12, so a 12-character barcode is refused
			// and a 13-character one is parsed.
			if (m_project.IsWeightAndProductCodeFromBarcode)
			{
				var requiredLength = Math.Max(m_project.ProductCodePosition - 1 + m_project.ProductCodeLength,
				                              m_project.WeightPosition - 1 + m_project.WeightLength);
				if (data.Length <= requiredLength)
				{
					Logger.Warning("IsWeightAndProductCodeFromBarcode.\r\n" +
					               $"Barcode len ({data.Length}) is less than required ({requiredLength})\r\n" +
					               $"ProductCodePosition = {m_project.ProductCodePosition}," +
					               $"ProductCodeLength = {m_project.ProductCodeLength};" +
					               $"WeightPosition = {m_project.WeightPosition}," +
					               $"WeightLength = {m_project.WeightLength};");
				}
				else
				{
					var weightStr = data.Substring(m_project.WeightPosition - 1, m_project.WeightLength);
					// AllowDecimalPoint with "." as separator accepts digits and a dot only; a
					// sign or surrounding spaces make the parse fail.
					var format = new NumberFormatInfo { NumberDecimalSeparator = "." };
					decimal weight;
					if (!decimal.TryParse(weightStr, NumberStyles.AllowDecimalPoint, format, out weight))
					{
						Logger.Warning("IsWeightAndProductCodeFromBarcode.\r\nCouldn't parse string " + weightStr + " as decimal\r\n" +
						               $"ProductCodePosition = {m_project.ProductCodePosition}," +
						               $"ProductCodeLength = {m_project.ProductCodeLength};" +
						               $"WeightPosition = {m_project.WeightPosition}," +
						               $"WeightLength = {m_project.WeightLength};");
					}
					else
					{
						// Scales the integer field by 10 to the power NumberOfDecimalPlaces; for
						// example, "01250" with 3 places becomes 1250 / 1000 = 1.25.
						weight /= (int)Math.Pow(10d, m_project.NumberOfDecimalPlaces);
						var productCodeStr = data.Substring(m_project.ProductCodePosition - 1, m_project.ProductCodeLength);
						var product = m_project.DataSet.Tables["Products"].AsEnumerable()
							.FirstOrDefault(x => x["Identifier"].Equals(productCodeStr));
						// An unknown product code falls through to the error dialog below, even
						// though the weight parsed.
						if (product != null)
						{
							Logger.Info("Scannered Product Identifier and Weight");
							m_project.SelectedProduct = product;
							UpdateProductButton();
							RegisterPortionCommand(weight);
							return;
						}
					}
				}
			}

			Dialog.ShowDialog(this, "Неверный Штрих код или команда.", DialogButtons.Ok);
		}

		/// <summary>
		/// Scanner data takes the same path as the external keyboard's ProductSelect action.
		/// </summary>
		private void OnScannered(string data)
		{
			ProcessInputCommand(data);
		}
	}
}
