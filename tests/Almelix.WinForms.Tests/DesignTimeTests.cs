using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Almelix.WinForms.Design;
using Almelix.WinForms.Drawing;
using Almelix.WinForms.ListControls;
using App.WinForms.Internal;
using Microsoft.Win32;
using Xunit;

namespace Almelix.WinForms.Tests
{
	/// <summary>
	/// The design-time jobs as a designer reaches them: the type editors a property grid opens on a
	/// column of the list, the list designer's verb, and the licence.
	/// </summary>
	public class DesignTimeTests
	{
		/// <summary>
		/// What a designer's property grid hands a type editor: the edited object and property, and
		/// the editor service that drops controls down and shows dialogs.
		/// </summary>
		private sealed class PropertyWindow : ITypeDescriptorContext, IWindowsFormsEditorService
		{
			private readonly object instance;
			private readonly PropertyDescriptor property;
			internal Action<Control> DropDown = c => throw new InvalidOperationException("no drop-down expected");
			internal Func<Form, DialogResult> Dialog = f => throw new InvalidOperationException("no dialog expected");

			internal PropertyWindow(object instance, string name)
			{
				this.instance = instance;
				property = TypeDescriptor.GetProperties(instance)[name];
			}

			/// <summary>
			/// Opens the property's editor, or the one given, on the current value and stores the result.
			/// </summary>
			internal object Edit(UITypeEditor editor = null)
			{
				editor = editor ?? (UITypeEditor)property.GetEditor(typeof(UITypeEditor));
				object value = editor.EditValue(this, this, property.GetValue(instance));
				property.SetValue(instance, value);
				return value;
			}

			public IContainer Container => null;
			public object Instance => instance;
			public PropertyDescriptor PropertyDescriptor => property;
			public bool OnComponentChanging() => true;
			public void OnComponentChanged() { }
			public object GetService(Type serviceType) => serviceType == typeof(IWindowsFormsEditorService) ? this : null;
			public void CloseDropDown() { }
			public void DropDownControl(Control control) => DropDown(control);
			public DialogResult ShowDialog(Form dialog) => Dialog(dialog);
		}

		private static ListColumn FirstColumn(out Form form)
		{
			itList list = new itList();
			list.DataSource = Example.Program.CreateTable();
			form = TestForms.Show(list);
			return list.Columns[0];
		}

		private static void Check(Control dropDown, bool check, params string[] names)
		{
			CheckedListBox items = (CheckedListBox)dropDown;
			foreach (string name in names)
			{
				items.SetItemChecked(items.Items.IndexOf(name), check);
			}
		}

		/// <summary>
		/// Fills a translation dialog as a user does: each key and value typed into its two boxes,
		/// then Add; at the end OK or Cancel.
		/// </summary>
		private static DialogResult Fill(Form dialog, bool ok, params string[] pairs)
		{
			dialog.Show();
			Application.DoEvents();
			TextBox[] boxes = dialog.Controls.OfType<TextBox>().ToArray();
			Button[] buttons = dialog.Controls.OfType<Button>().Where(b => b.Text != "...").ToArray();
			for (int i = 0; i < pairs.Length; i += 2)
			{
				boxes[0].Text = pairs[i];
				boxes[1].Text = pairs[i + 1];
				buttons[0].PerformClick();
			}
			buttons[ok ? 2 : 3].PerformClick();
			dialog.Hide();
			return dialog.DialogResult;
		}

		/// <summary>
		/// Runs the modal part; once a form of type T shows, the check runs on it and the form is
		/// closed.
		/// </summary>
		private static void WhenShown<T>(Action<T> check, Action modal) where T : Form
		{
			Exception error = null;
			using (Timer timer = new Timer())
			{
				timer.Interval = 50;
				timer.Tick += delegate
				{
					T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
					if (form == null)
					{
						return;
					}
					timer.Stop();
					try
					{
						check(form);
					}
					catch (Exception e)
					{
						error = e;
					}
					finally
					{
						form.Close();
					}
				};
				timer.Start();
				modal();
			}
			if (error != null)
			{
				throw new Xunit.Sdk.XunitException(error.ToString());
			}
		}

		[Fact]
		public void FlagsEditorSetsTheCheckedFlagsOfAColumn()
		{
			Form form;
			ListColumn column = FirstColumn(out form);
			using (form)
			{
				PropertyWindow grid = new PropertyWindow(column, "HeaderFormatFlags");
				grid.DropDown = c => Check(c, true, "NoWrap", "LineLimit");
				Assert.Equal(StringFormatFlags.NoWrap | StringFormatFlags.LineLimit, grid.Edit());
				Assert.Equal(StringFormatFlags.NoWrap | StringFormatFlags.LineLimit, column.HeaderFormatFlags);
			}
		}

		[Fact]
		public void FlagsEditorValueRules()
		{
			Form form;
			ListColumn column = FirstColumn(out form);
			using (form)
			{
				PropertyWindow grid = new PropertyWindow(column, "StringCompareOptions");
				bool[] shown = null;
				Func<Control, bool[]> read = c =>
				{
					CheckedListBox items = (CheckedListBox)c;
					return new[] { items.GetItemChecked(items.Items.IndexOf("None")), items.GetItemChecked(items.Items.IndexOf("IgnoreCase")) };
				};
				grid.DropDown = c =>
				{
					shown = read(c);
					Check(c, true, "IgnoreCase");
				};
				// The value with no bit checks its zero-valued name only.
				Assert.Equal(CompareOptions.IgnoreCase, grid.Edit());
				Assert.Equal(new[] { true, false }, shown);

				// Unchecking every flag gives the value with no bit.
				grid.DropDown = c =>
				{
					shown = read(c);
					Check(c, false, "IgnoreCase");
				};
				Assert.Equal(CompareOptions.None, grid.Edit());
				Assert.Equal(new[] { false, true }, shown);

				// Escape keeps the value the drop-down opened with.
				grid.DropDown = c =>
				{
					Check(c, true, "IgnoreCase");
					TestForms.Raise(c, "ProcessDialogKey", Keys.Escape);
				};
				Assert.Equal(CompareOptions.None, grid.Edit());

				// A property that is no flags enum is left as it is, with no drop-down.
				PropertyWindow alignment = new PropertyWindow(column, "HeaderAlignment");
				Assert.Equal(StringAlignment.Near, alignment.Edit(new FlagsUITypeEditor()));
			}
		}

		[Fact]
		public void TranslationEditorsFillTheListsOfAColumn()
		{
			Form form;
			ListColumn column = FirstColumn(out form);
			string file = Path.Combine(Path.GetTempPath(), "i16-red.png");
			using (form)
			{
				PropertyWindow strings = new PropertyWindow(column, "StringTranslationList");
				strings.Dialog = d => Fill(d, true, "b", "Beta", "a", "Alpha");
				StringTranslationList texts = (StringTranslationList)strings.Edit();
				Assert.Same(texts, column.StringTranslationList);
				Assert.Equal(new[] { "Alpha", "Beta" }, texts.Cast<string>());

				// Cancel leaves the list the column has.
				strings.Dialog = d => Fill(d, false, "c", "Gamma");
				Assert.Same(texts, strings.Edit());
				Assert.Equal(2, texts.Count);

				// Shown as a string translation list, a cell gives its translated text.
				texts.Add("Porto", "Oporto");
				column.ItemContentType = ContentType.StringTranslationList;
				Assert.Equal("Oporto", column.GetString(1, true));
				Assert.Equal("Oporto", column.GetMergedItemText(1));

				using (Bitmap red = new Bitmap(3, 2))
				{
					red.Save(file);
				}
				try
				{
					PropertyWindow images = new PropertyWindow(column, "ImageTranslationList");
					images.Dialog = d => Fill(d, true, "red", file);
					ImageTranslationList pictures = (ImageTranslationList)images.Edit();
					Assert.Same(pictures, column.ImageTranslationList);
					Assert.Equal(new Size(3, 2), pictures["red"].Size);
				}
				finally
				{
					File.Delete(file);
				}
			}
		}

		private static T RoundTrip<T>(T value)
		{
			BinaryFormatter formatter = new BinaryFormatter();
			using (MemoryStream stream = new MemoryStream())
			{
				formatter.Serialize(stream, value);
				stream.Position = 0;
				return (T)formatter.Deserialize(stream);
			}
		}

		[Fact]
		public void TranslationListsKeepTheirKeysInOrderThroughARoundTrip()
		{
			StringTranslationList texts = new StringTranslationList(CompareOptions.IgnoreCase);
			texts.Add("b", "Beta");
			texts.Add("A", "Alpha");
			Assert.Equal(0, texts.IndexOf("a"));
			Assert.Throws<ArgumentOutOfRangeException>(() => texts.Add("B", "Again"));
			Assert.Throws<ArgumentOutOfRangeException>(() => texts.Remove("c"));
			Assert.Equal(0, texts.Clone().IndexOf("a"));

			StringTranslationList copy = RoundTrip(texts);
			Assert.Equal(new[] { "A", "b" }, new[] { copy.GetKey(0), copy.GetKey(1) });
			Assert.Equal("Beta", copy["b"]);
			Assert.Empty(RoundTrip(new StringTranslationList()));

			ImageTranslationList images = new ImageTranslationList(CompareOptions.IgnoreCase);
			images.Add("red", new Bitmap(3, 2));
			Assert.Equal(0, images.Clone().IndexOf("RED"));
			Assert.Equal(new Size(3, 2), RoundTrip(images)["red"].Size);
		}

		/// <summary>
		/// Opens the settings dialog of the list through its designer's verb, as a designer does,
		/// and runs the check on the dialog.
		/// </summary>
		private static void OpenSettings(itList list, Action<ListControlSettingsForm> check)
		{
			using (IDesigner designer = TypeDescriptor.CreateDesigner(list, typeof(IDesigner)))
			{
				designer.Initialize(list);
				WhenShown(check, () => designer.Verbs[0].Invoke());
			}
		}

		[Fact]
		public void DesignerVerbOpensTheSettingsDialogOfTheList()
		{
			// The example plays the designer: its button runs the list designer's verb.
			using (Form form = Example.Program.CreateForm())
			{
				form.Show();
				Application.DoEvents();
				itList list = form.Controls.OfType<itList>().Single();
				PropertyGrid grid = form.Controls.OfType<PropertyGrid>().Single();
				list.RetainLayout = true;
				object edited = null;
				string[] texts = null;
				WhenShown<ListControlSettingsForm>(d =>
				{
					edited = d.Controls.OfType<PropertyGrid>().Select(g => g.SelectedObject).FirstOrDefault(o => o != null);
					// The Columns page lists each column with its position, header text and key;
					// Remove takes away the selected first column.
					TestForms.Raise(d, "LinkLabel_LinkClicked", d.Controls.OfType<PictureBox>().Single().Controls[1], null);
					itList columns = d.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<itList>()).Single();
					texts = Enumerable.Range(1, 3).Select(c => columns.Columns[c].GetMergedItemText(1)).ToArray();
					TestForms.Raise(d, "LayoutResetButton_Click", null, EventArgs.Empty);
				}, () => form.Controls.OfType<Button>().Single().PerformClick());
				Assert.Same(list, edited);
				Assert.Equal(new[] { "1", "Population", list.Columns[0].Key }, texts);
				// The property window shows the list's new first column.
				Assert.Equal("Population", list.Columns[0].HeaderText);
				Assert.Same(list.Columns[0], grid.SelectedObject);
				grid.Refresh();
			}
		}

		[Fact]
		public void SettingsDialogResetRebuildsTheColumnsFromTheSource()
		{
			itList list = new itList();
			list.DataSource = Example.Program.CreateTable();
			list.RetainLayout = true;
			using (Form form = TestForms.Show(list))
			{
				list.Columns.RemoveAt(0);
				OpenSettings(list, d => TestForms.Raise(d, "ResetMenuItem_Click", null, EventArgs.Empty));
				Assert.Equal(4, list.Columns.Count);
			}
		}

		[Fact]
		public void CloneableEditorKeepsTheEditedCopyOnlyOnOK()
		{
			Form form;
			ListColumn column = FirstColumn(out form);
			using (form)
			{
				PropertyWindow grid = new PropertyWindow(column, "AlternateRowStyle");
				grid.Dialog = d =>
				{
					((DisplayStyle)d.Controls.OfType<PropertyGrid>().Single().SelectedObject).BackColor = Color.Red;
					return DialogResult.OK;
				};
				DisplayStyle style = (DisplayStyle)grid.Edit();
				Assert.Equal(Color.Red, column.AlternateRowStyle.BackColor);

				grid.Dialog = d =>
				{
					((DisplayStyle)d.Controls.OfType<PropertyGrid>().Single().SelectedObject).BackColor = Color.Blue;
					return DialogResult.Cancel;
				};
				Assert.Same(style, grid.Edit());
				Assert.Equal(Color.Red, style.BackColor);

				// A type the editor does not list is left as it is, with no dialog.
				StringTranslationList texts = new StringTranslationList();
				column.StringTranslationList = texts;
				Assert.Same(texts, new PropertyWindow(column, "StringTranslationList").Edit(new CloneableValueEditor()));
			}
		}

		private static object Licence(string method, params object[] args)
		{
			return typeof(ThemedControlLicenseProvider).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
		}

		private static string TrialStart(int daysAgo)
		{
			return (string)Licence("EncryptStoredKey", DateTime.Now.AddDays(-daysAgo).ToUniversalTime().ToString("u", CultureInfo.InvariantCulture));
		}

		private static object StoredTrial()
		{
			using (RegistryKey key = Registry.ClassesRoot.OpenSubKey((string)Licence("GetRegistryPath")))
			{
				return key == null ? null : key.GetValue("");
			}
		}

		/// <summary>
		/// Runs the body with the licence worked out afresh and the stored trial start set as given
		/// (null: none stored). The licence state and the registry are put back afterwards.
		/// </summary>
		private static void WithLicence(string stored, Action body)
		{
			FieldInfo[] fields = new[] { "licenseState", "licenseKey", "savedLicenseKey" }
				.Select(n => typeof(ThemedControlLicenseProvider).GetField(n, BindingFlags.NonPublic | BindingFlags.Static)).ToArray();
			object[] saved = fields.Select(f => f.GetValue(null)).ToArray();
			bool evaluation = RuntimeFlags.EvaluationMode;
			string path = (string)Licence("GetRegistryPath");
			object before = StoredTrial();
			// The first key of the path that is not there yet goes again afterwards.
			string[] parts = path.Split('\\');
			string created = null;
			for (int n = 1; n <= parts.Length && created == null; n++)
			{
				using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(string.Join("\\", parts, 0, n)))
				{
					created = key == null ? string.Join("\\", parts, 0, n) : null;
				}
			}
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(path))
			{
				if (stored != null)
				{
					key.SetValue("", stored);
				}
				else
				{
					key.DeleteValue("", false);
				}
			}
			try
			{
				fields[0].SetValue(null, RenderPart.None);
				body();
			}
			finally
			{
				for (int i = 0; i < fields.Length; i++)
				{
					fields[i].SetValue(null, saved[i]);
				}
				RuntimeFlags.EvaluationMode = evaluation;
				if (created != null)
				{
					Registry.ClassesRoot.DeleteSubKeyTree(created);
				}
				else
				{
					using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(path))
					{
						if (before != null)
						{
							key.SetValue("", before);
						}
						else
						{
							key.DeleteValue("", false);
						}
					}
				}
			}
		}

		/// <summary>
		/// A designer's licence context, noting the key it is handed to compile into the application.
		/// </summary>
		private sealed class Designer : DesigntimeLicenseContext
		{
			internal string Saved;

			public override void SetSavedLicenseKey(Type type, string key)
			{
				Saved = key;
				base.SetSavedLicenseKey(type, key);
			}
		}

		/// <summary>
		/// The licences compiled into an application, read at run time.
		/// </summary>
		private sealed class CompiledLicences : LicenseContext
		{
			internal string Key;

			public override string GetSavedLicenseKey(Type type, Assembly resourceAssembly) => Key;
		}

		[Fact]
		public void WithNoKeyTheListRunsInEvaluationAndADesignerStartsATrial()
		{
			WithLicence(null, () =>
			{
				new itList().Dispose();
				Assert.True(RuntimeFlags.EvaluationMode);
				Assert.Null(StoredTrial());
			});
			WithLicence(null, () =>
			{
				Designer designer = new Designer();
				((IDisposable)LicenseManager.CreateWithContext(typeof(itList), designer)).Dispose();
				Assert.True(RuntimeFlags.EvaluationMode);
				Assert.Equal(21, ThemedControlLicenseProvider.GetRemainingTrialDays());
				Assert.NotNull(StoredTrial());
				Assert.Equal(StoredTrial(), designer.Saved);
			});
		}

		[Fact]
		public void NoTrialPastItsEndOrBeforeItsStartPasses()
		{
			WithLicence(TrialStart(30), () =>
			{
				bool dialog = false;
				WhenShown<TrialExpiredForm>(d =>
				{
					dialog = true;
					((Button)d.AcceptButton).PerformClick();
				}, () => Assert.Throws<LicenseException>(() => LicenseManager.CreateWithContext(typeof(itList), new Designer())));
				Assert.True(dialog);
				Assert.False(ThemedControlLicenseProvider.RegisterSerial("not a serial"));
			});
			WithLicence(TrialStart(-30), () =>
			{
				Assert.Throws<LicenseException>(() => LicenseManager.CreateWithContext(typeof(itList), new Designer()));
			});
			WithLicence(null, () =>
			{
				// An application's compiled licences are read at run time, where no dialog shows.
				Assert.Throws<LicenseException>(() => LicenseManager.CreateWithContext(typeof(itList), new CompiledLicences { Key = TrialStart(30) }));
			});
		}
	}
}
