/*
 * Saves chosen parameter groups of a module layout to an XML file and reads such files back,
 * either into a new layout taken from a provider or into an existing layout. Every public entry
 * point goes through DialogSavingGroupsViewModel: the user picks groups in a dialog and the work
 * happens in its callback, so results reach callers only through the actions they pass in. Saving
 * always writes the address-based container. Reading picks the container type from the file
 * extension: .modcfg for the tag-path format and .modbcf for the tag-name-plus-register-address
 * format. The last save path and the last load directory are kept in Settings.Default between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using PrineFen.Interfaces;
using PrineFen.Interfaces.Configurations;
using PrineFen.Properties;
using PrineFen.ViewModel;
using PrineFen.XmlModuleConfigurationsProvider;
using Application = System.Windows.Application;

namespace PrineFen.Storage
{
  /// <summary>
  /// Сохранение/загрузка конфигурации из файлов, имеющих XML-разметку
  /// </summary>
  public static class XmlConfigurationsStorage
  {
    /// <summary>
    /// Запись конфигурации в файл
    /// </summary>
    /// <param name="fileName">полный путь к файлу</param>
    /// <param name="configuration">конфигурация для записи</param>
    /// <param name="successSavedAction"> Делегат для выполнения действия по сохранению после подтверждения сохранения </param>
    public static void SaveToFile(string fileName, IModuleLayout configuration, Action<SuccessSettingsSavedInfo> successSavedAction)
    {
      if (configuration == null)
      {
        throw new ArgumentNullException("configuration");
      }

      // The file is written only inside the dialog callback; successSavedAction runs only when the
      // handler reports a finished write, and it receives the file name and the groups chosen in
      // the dialog.
      Locator.VisualController.ShowDialog(new DialogSavingGroupsViewModel(configuration.SavingGroups, r =>
      {
        if (DialogSavingGroupsResultHandler(r, fileName, configuration))
          successSavedAction?.Invoke(new SuccessSettingsSavedInfo(fileName, r.SelectedGroupInfos));
      }, Resources.XmlConfigurationsStorage_SaveParameters + " " + configuration.ModuleInfo.Name, false));
    }

    /// <summary>
    /// Asks for a target path with a save dialog and then hands off to SaveToFile, so the groups
    /// dialog follows the file dialog.
    /// </summary>
    public static void SaveAs(IModuleLayout configuration, Action<SuccessSettingsSavedInfo> successSavedAction)
    {
      if (configuration == null)
      {
        throw new ArgumentNullException("configuration");
      }

      var saveFileDialog = new SaveFileDialog
      {
        Title = Resources.XmlConfigurationsStorage_SaveSetting,
        CheckPathExists = true,
        RestoreDirectory = true,
      };

      //поищем файл последнего сохранения
      if (!string.IsNullOrEmpty(Settings.Default.LastSaveFileFullName) &&
        File.Exists(Settings.Default.LastSaveFileFullName))
      {
        // The previous save path is reused only while that file still exists; its directory and
        // its name prefill the dialog.
        var lastSaveFile = new FileInfo(Settings.Default.LastSaveFileFullName);
        saveFileDialog.InitialDirectory = lastSaveFile.Directory.FullName;
        saveFileDialog.FileName = lastSaveFile.Name;

        //если есть имя файла, то необходимо добавить расширение, иначе файл будет с одним именем
        if (!saveFileDialog.FileName.EndsWith(".modbcf"))
        {
          saveFileDialog.FileName += ".modbcf";
        }
      }
      saveFileDialog.Filter = Resources.SaveFileSettingsFilter;
      saveFileDialog.AddExtension = true;
      saveFileDialog.DefaultExt = "modbcf";

      // Cancelling returns without writing anything or invoking successSavedAction.
      if (saveFileDialog.ShowDialog() != DialogResult.OK)
        return;
      SaveToFile(saveFileDialog.FileName, configuration, successSavedAction);
    }

    /// <summary>
    /// Builds a SavingContainerForAddress from the selected groups and writes it to fileName,
    /// returning true only after the file is written and the path is stored in settings; any
    /// exception is shown to the user and becomes false.
    /// </summary>
    private static bool DialogSavingGroupsResultHandler(DialogSavingGroupsViewModel dialogSavingGroupsResult, string fileName,
                                                        IModuleLayout configuration)
    {
      // An empty selection writes nothing, shows nothing and returns false, so the caller's
      // success action is skipped.
      if (dialogSavingGroupsResult.SelectedGroupInfos.Count <= 0) return false;
      try
      {
        // Model name and version are copied from the layout's ModuleInfo; loading and import later
        // compare the model against layout names.
        var resultContainer = new SavingContainerForAddress(configuration.ModuleInfo.Name)
        {
          Comment = dialogSavingGroupsResult.Comment,
          Version = configuration.ModuleInfo.Version
        };

        foreach (var selectedGroupInfo in dialogSavingGroupsResult.SelectedGroupInfos) //по всем выбранным группам
        {

          // Each selected group name is recorded even if none of its tag paths resolves, so
          // GroupNames can list a group that has no entry in SavingGroups.
          resultContainer.GroupNames.Add(selectedGroupInfo.Name);

          foreach (string tagPath in selectedGroupInfo.TagPaths) //по всем тэгам одной выбранной группы
          {
            // Tag paths are dot-separated and their segments are passed to the lookup as an array;
            // a path with no matching group is skipped silently.
            var configGroup = configuration.ParametersGroup.FindParameterGroupByTagPath(tagPath.Split('.'));

            if (configGroup != null)
            {
              // Looking up by name makes several tag paths of one selected group share a single
              // SavingGroupForAddress instead of creating one per path.
              var savingGroup = resultContainer.SavingGroups.Find(
                x => x.GroupName == selectedGroupInfo.Name);
              if (savingGroup == null)
              {
                savingGroup = new SavingContainerForAddress.SavingGroupForAddress()
                {
                  GroupName = selectedGroupInfo.Name,
                };
                resultContainer.SavingGroups.Add(savingGroup);
              }

              foreach (IParameter parameter in configGroup.GetAllParametersFromParameterGroup()) //все параметры одной выбранной группы
              {
                // Only the last tag segment is stored, next to the register address text and the
                // value text; for tag Pump.Limits.Speed at address 40 the entry is Speed, 40 and
                // the formatted value.
                var tags = parameter.Tag.Split('.');
                string tagName = tags[tags.Length - 1];
                string address = parameter.Register.Address.ToString();
                // The value is turned into text according to the parameter's base data type, the
                // same type the load code uses to parse it back.
                string value = BytesStringParser.GetStringFromValueByType(parameter.DataType.BaseType, parameter.CurrentValue);
                savingGroup.Parameters.Add(new SavingContainerForAddress.TagValuePairForAddress(tagName, address, value));
              }
            }
          }
        }

        if (File.Exists(fileName))
        {
          // OpenWrite does not truncate an existing file, so deleting it first keeps a shorter
          // document from leaving bytes of the old one at the end.
          File.Delete(fileName);
        }

        using (Stream fileStream = File.OpenWrite(fileName))
        {
          var serializer = new XmlSerializer(typeof(SavingContainerForAddress));
          serializer.Serialize(fileStream, resultContainer);
        }
        // The path is remembered only after serialization succeeded, so SaveAs offers it next
        // time.
        Settings.Default.LastSaveFileFullName = fileName;
        try
        {
          Settings.Default.Save();
        }
        catch
        {
          Settings.Default.Save();
        }
        return true;
      }
      catch (Exception ex)
      {
        Locator.VisualController.ShowInfoMessage(
          new InfoMessageData(
            string.Format(Resources.XmlConfigurationsStorage_ErrorSaveSetting, fileName, ex.Message),
            EInfoMessageType.Error, EDelayType.Long));
        return false;
      }
    }

    /// <summary>
    /// Reads fileName into the container type chosen by its extension; a missing file throws
    /// InvalidDataException, an unknown extension shows an error box and returns null, and XML or
    /// serializer errors propagate to the caller.
    /// </summary>
    private static ISavingContainer DeserializeFileToSavingContainer(string fileName)
    {
      if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
      {
        throw new InvalidDataException("FileName is not exist");
      }

      var loadingFileInfo = new FileInfo(fileName);
      ISavingContainer deserializedSavingObject;
      // With DTD processing prohibited, a document containing a DOCTYPE makes the reader throw,
      // and the null resolver means external resources are not resolved.
      var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
      using (Stream fileStream = File.OpenRead(fileName))
      using (XmlReader xmlReader = XmlReader.Create(fileStream, readerSettings))
      {
        // The comparison is exact and case-sensitive, so a file ending in .MODBCF falls to the
        // default branch.
        switch (loadingFileInfo.Extension)
        {
          case ".modcfg":
            {
              var serializer = new XmlSerializer(typeof(SavingContainer));
              deserializedSavingObject = (SavingContainer)serializer.Deserialize(xmlReader);
              break;
            }
          case ".modbcf":
            {
              var serializer = new XmlSerializer(typeof(SavingContainerForAddress));
              deserializedSavingObject = (SavingContainerForAddress)serializer.Deserialize(xmlReader);
              break;
            }
          default:
            {
              Locator.VisualController.ShowMessageBox(
                string.Format(Resources.XmlConfigurationsStorage_FileIsNotMC, loadingFileInfo.Extension), MessageBoxButton.OK, MessageBoxIcon.Error,
                null);
              return null;
            }
        }
      }
      return deserializedSavingObject;
    }

    /// <summary>
    /// Finds a layout in provider that matches the file's model, lets the user pick groups, writes
    /// the stored values into that layout's parameters and then passes the layout to loadedAction;
    /// a null container from deserialization ends the call without a further message.
    /// </summary>
    private static void LoadConfig(IModuleLayoutsProvider provider, string fileName, Action<IModuleLayout> loadedAction)
    {
      ISavingContainer deserializedSavingObject = DeserializeFileToSavingContainer(fileName);

      if (deserializedSavingObject == null) return;

      SavingContainer savingContainer = deserializedSavingObject as SavingContainer;
      if (savingContainer != null)
      {
        //находим все конфигурации с нужным именем
        var oldConfigs = ((XmlModuleConfigurationsProvider.XmlConfigurationsProvider)provider).GetModuleLayoutInfosWithOld().Where(
          x => string.Equals(x.Name, deserializedSavingObject.Model, StringComparison.CurrentCultureIgnoreCase) && x.Version == "0.0.0.1").ToList();

        if (!oldConfigs.Any())
        {
          Locator.VisualController.ShowMessageBox(Resources.XmlConfigurationsStorage_NotExistOldConfig,
                                  MessageBoxButton.OK, MessageBoxIcon.Error,
                                  null);
          return;
        }

        //а потом грузим первую в списке, так как у них у всех все версии равны 0.0.0.1
        IModuleLayout foundConfig = provider.CreateModuleLayout(oldConfigs.First());

        var allConfigParameters = foundConfig.ParametersGroup.GetAllParametersFromParameterGroup();

        // It is declared before assignment so the callback lambda can read the dialog's
        // SelectedGroupInfos through the captured variable.
        DialogSavingGroupsViewModel samplingSavingGroupsViewModel = null;

        var groups = new List<ISavingGroupInfo>();
        // The dialog offers exactly the group names stored in the file, not the groups of the
        // layout.
        deserializedSavingObject.GroupNames.ForEach(x => groups.Add(new XmlSavingGroupInfo(x, null)));
        samplingSavingGroupsViewModel = new DialogSavingGroupsViewModel(groups, sample =>
        {
          foreach (var selectedGroup in samplingSavingGroupsViewModel.SelectedGroupInfos)
          {
            //ищем нашел нашу группу
            var loadedParameters = savingContainer.SavingGroups.Find(x => x.GroupName == selectedGroup.Name);
            if (loadedParameters != null)
            {
              //в каждой группе есть параметры
              foreach (SavingContainer.TagValuePair loadedparam in loadedParameters.Parameters)
              {
                // This format matches on the full TagsPath, ordinal and case-sensitive, and
                // assigns the stored value as is, without parsing it by data type.
                IParameter paramInConfig =
                  allConfigParameters.Find(x => x.TagsPath == loadedparam.Tag);

                //такой параметр найден
                if (paramInConfig != null)
                {
                  paramInConfig.CurrentValue = loadedparam.Value;
                }
                else
                {
                  // A missing tag is reported and skipped; the remaining parameters still load and
                  // loadedAction still runs.
                  Locator.VisualController.ShowInfoMessage(
                    new InfoMessageData(string.Format(Resources.XmlConfigurationsStorage_ParamWithTagNotExist, loadedparam.Tag),
                    EInfoMessageType.Error, EDelayType.Long));
                }
              }
            }
          }
          loadedAction(foundConfig);
        }, Resources.XmlConfigurationsStorage_LoadParameters + " " + foundConfig.ModuleInfo.Name, true);

        // The dialog gets the comment saved in the file before it is shown.
        samplingSavingGroupsViewModel.Comment = deserializedSavingObject.Comment;
        Locator.VisualController.ShowDialog(samplingSavingGroupsViewModel);
        return;
      }

      // Address format: any layout with the file's model name qualifies, compared
      // case-insensitively in the current culture, and the first one found is used.
      var savingContainerForAddress = deserializedSavingObject as SavingContainerForAddress;
      if (savingContainerForAddress != null)
      {
        //находим все конфигурации с нужным именем
        var configs = provider.GetModuleLayoutInfos().Where(
          x => string.Equals(x.Name, deserializedSavingObject.Model, StringComparison.CurrentCultureIgnoreCase)).ToList();

        if (!configs.Any())
        {
          Locator.VisualController.ShowMessageBox(Resources.XmlConfigurationsStorage_NotFoundConfig,
                                 MessageBoxButton.OK, MessageBoxIcon.Error,
                                 null);
          return;
        }

        IModuleLayout foundConfig = provider.CreateModuleLayout(configs.First());

        //фильтрация именно здесь, так как не работают параметры после импорта из-за фильтрации
        if (foundConfig.FirmwareVersions.Any())
        {
          // The layout is replaced by its view for the last listed firmware version, so both the
          // parameters searched below and the layout given to loadedAction come from the filtered
          // layout.
          foundConfig = foundConfig.FilterByFirmwareVersion(foundConfig.FirmwareVersions.Last());
        }

        var allConfigParameters = foundConfig.ParametersGroup.GetAllParametersFromParameterGroup();

        DialogSavingGroupsViewModel samplingSavingGroupsViewModel = null;

        var groups = new List<ISavingGroupInfo>();
        deserializedSavingObject.GroupNames.ForEach(x => groups.Add(new XmlSavingGroupInfo(x, null)));
        samplingSavingGroupsViewModel = new DialogSavingGroupsViewModel(groups, sample =>
        {
          foreach (var selectedGroup in samplingSavingGroupsViewModel.SelectedGroupInfos)
          {
            //ищем нашел нашу группу, получаем список параметров
            var loadedParameters = savingContainerForAddress.SavingGroups.Find(x => x.GroupName == selectedGroup.Name);
            // Groups chosen in the dialog but absent from the saved groups are skipped.
            if (loadedParameters == null) continue;
            //в каждой группе есть параметры
            foreach (SavingContainerForAddress.TagValuePairForAddress loadedparam in loadedParameters.Parameters)
            {
              try
              {
                // The stored address text is parsed with NumberStyles.Integer, which allows
                // surrounding whitespace and a leading sign; text such as 0x28 throws
                // FormatException and lands in the per-parameter catch.
                int address = int.Parse(loadedparam.Address, NumberStyles.Integer);
                bool isAssigned = false;
                foreach (IParameter parameter in allConfigParameters) //все параметры одной выбранной группы
                {
                  var tags = parameter.Tag.Split('.');
                  string tagName = tags[tags.Length - 1];
                  // A match needs both the last tag segment, compared case-insensitively, and the
                  // register address: stored Speed at 40 matches Pump.Limits.speed at address 40
                  // but not Speed at 41, and because of the break only the first match is
                  // assigned.
                  if (string.Equals(tagName, loadedparam.Tag, StringComparison.CurrentCultureIgnoreCase) && parameter.Register.Address == address)
                  {
                    try
                    {
                      parameter.CurrentValue = BytesStringParser.GetValueFromString(parameter.DataType.BaseType,
                                                            loadedparam.Value);
                    }
                    catch  
                    {
                      // A value that fails to parse clears the parameter to null before the error
                      // is raised, so the parameter does not keep its earlier value.
                      parameter.CurrentValue = null;
                      throw new InvalidOperationException("Название параметра: '"+parameter.Name+"'."); //не обрабатываем тут, отображаем пользователю все ошибки загрузки
                    }
                    isAssigned = true;
                    break;
                  }
                }
                if (!isAssigned)
                {
                  throw new InvalidOperationException("Параметр с тегом " + loadedparam.Tag + " не найден.");
                    //не обрабатываем тут, отображаем пользователю все ошибки загрузки
                }
              }
              catch (Exception exception)
              {
                // Each per-parameter failure is reported on its own and the loop moves on;
                // loadedAction runs after all groups, however many parameters failed.
                Locator.VisualController.ShowInfoMessage(
                  new InfoMessageData("Ошибка загрузки параметра с тэгом " + loadedparam.Tag + ". " + exception.Message ,
                  EInfoMessageType.Error, EDelayType.Long));
              }
            }
          }
          loadedAction(foundConfig);
        }, Resources.XmlConfigurationsStorage_LoadParameters + " " + foundConfig.ModuleInfo.Name, true);

        samplingSavingGroupsViewModel.Comment = deserializedSavingObject.Comment;
        Locator.VisualController.ShowDialog(samplingSavingGroupsViewModel);
        return;
      }
    }

    /// <summary>
    /// Чтение конфигурации из файла
    /// </summary>
    /// <param name="fileName">полный путь для чтения</param>
    /// <param name="provider"> </param>
    /// <param name="loadedAction"> Действие, вызываемое в случае успешного чтения файла </param>
    public static void LoadFromFile(string fileName, IModuleLayoutsProvider provider, Action<IModuleLayout> loadedAction)
    {
      // A missing file is reported with a message box, shown only when the resource string is not
      // null, and loadedAction is not called.
      if (File.Exists(fileName))
      {
        LoadConfig(provider, fileName, loadedAction);
      }
      else
      {
        string message = Resources.XmlConfigurationsStorage_FileNotExist;
        if (message != null)
        {
          Locator.VisualController.ShowMessageBox(string.Format(message, fileName), MessageBoxButton.OK, MessageBoxIcon.Error,
                                  null);
        }
      }
    }

    /// <summary>
    /// Загрузить конфигурации из файлов
    /// </summary>
    /// <param name="provider"></param>
    /// <param name="loadedAction"> Действие, вызываемое с каждым прочитанным файлом, если ошибка при чтении, первый аргумент null </param>
    public static void Load(IModuleLayoutsProvider provider, Action<IModuleLayout, string> loadedAction)
    {
      // Multiselect lets several files be loaded in one call, and each is handled independently.
      var openFileDialog = new OpenFileDialog
      {
        Title = Resources.XmlConfigurationsStorage_OpeningFilesSetting,
        CheckPathExists = true,
        RestoreDirectory = true,
        Multiselect = true,
      };

      //поищем папку последней загрузки
      string lastDirName = Settings.Default.LastLoadDir;
      if (Directory.Exists(lastDirName))
      {
        var directoryInfo = new DirectoryInfo(lastDirName);
        if (directoryInfo.Exists)
        {
          openFileDialog.InitialDirectory = directoryInfo.FullName;
        }
      }

      openFileDialog.Filter = Resources.LoadFileSettingsFilter;

      // The main window is passed as owner, so the file dialog is modal to it.
      if (openFileDialog.ShowDialog((IWin32Window)Application.Current.MainWindow) == DialogResult.OK)
      {
        foreach (string fileName in openFileDialog.FileNames)
        {
          try
          {
            // The wrapper adds the file name, so loadedAction learns which file each layout came
            // from.
            LoadConfig(provider, fileName, c =>
            {
              loadedAction(c, fileName);
            });
          }
          catch (Exception ex)
          {
            // Exceptions thrown while reading a file, such as a missing file or malformed XML,
            // become loadedAction(null, null) plus a message box, and the loop goes on to the next
            // file.
            loadedAction(null, null);
            Locator.VisualController.ShowMessageBox(string.Format(Resources.XmlConfigurationsStorage_FileIsNotBeOpen, fileName, ex.Message),
                                    MessageBoxButton.OK, MessageBoxIcon.Error,
                                    null);
          }
        }
      }
      // The last-load directory is taken from the folder of the first selected file.
      if (openFileDialog.FileNames.Length <= 0) return;
      //сохраним каталог последней загрузки
      Settings.Default.LastLoadDir = new FileInfo(openFileDialog.FileNames[0]).Directory.FullName;
    }

    /// <summary>
    /// Applies values from fileName into the given configuration in place and then calls
    /// importCompleted; unlike LoadConfig, no layout is looked up, so the file's model must equal
    /// the configuration's module name, compared case-insensitively.
    /// </summary>
    public static void ImportToConfiguration(IModuleLayout configuration, string fileName, Action importCompleted)
    {
      ISavingContainer deserializedSavingObject = DeserializeFileToSavingContainer(fileName);

      if (deserializedSavingObject == null) return;

      //события отображения ошибок пользователю
      #region
      //если модель не такая, то импорт не выполняем
      if (!string.Equals(configuration.ModuleInfo.Name, deserializedSavingObject.Model,
                         StringComparison.CurrentCultureIgnoreCase))
      {
        Locator.VisualController.ShowMessageBox(string.Format(Resources.XmlConfigurationsStorage_FileIsNotImport, deserializedSavingObject.Model, configuration.ModuleInfo.Name),
                     MessageBoxButton.OK, MessageBoxIcon.Error,
                     null);
        return;
      }
      #endregion
      SavingContainer savingContainer = deserializedSavingObject as SavingContainer;
      if (savingContainer != null)
      {
        if (configuration.ModuleInfo.Version != "0.0.0.1")
        {
          Locator.VisualController.ShowMessageBox("Старый файл настроек " + deserializedSavingObject.Model +
                                  " нельзя импортировать в новую конфигурацию " + configuration.ModuleInfo.Name + "",
                                  MessageBoxButton.OK, MessageBoxIcon.Error,
                                  null);
          return;
        }
        var allConfigParameters = configuration.ParametersGroup.GetAllParametersFromParameterGroup();

        DialogSavingGroupsViewModel samplingSavingGroupsViewModel = null;

        var groups = new List<ISavingGroupInfo>();
        deserializedSavingObject.GroupNames.ForEach(x => groups.Add(new XmlSavingGroupInfo(x, null)));
        samplingSavingGroupsViewModel = new DialogSavingGroupsViewModel(groups, sample =>
        {
          foreach (var selectedGroup in samplingSavingGroupsViewModel.SelectedGroupInfos)
          {
            //ищем нашел нашу группу
            var loadedParameters = savingContainer.SavingGroups.Find(x => x.GroupName == selectedGroup.Name);
            if (loadedParameters != null)
            {
              //в каждой группе есть параметры
              foreach (SavingContainer.TagValuePair loadedparam in loadedParameters.Parameters)
              {
                // Unlike LoadConfig, this branch matches on Tag rather than TagsPath, still
                // ordinal and case-sensitive, and assigns the stored value unparsed.
                IParameter paramInConfig =
                  allConfigParameters.Find(x => x.Tag == loadedparam.Tag);

                //такой параметр найден
                if (paramInConfig != null)
                {
                  paramInConfig.CurrentValue = loadedparam.Value;
                }
                else
                {
                  Locator.VisualController.ShowInfoMessage(
                    new InfoMessageData("Параметр с тэгом " + loadedparam.Tag + " не найден в текущей конфигурации",
                    EInfoMessageType.Error, EDelayType.Long));
                }
              }
            }
          }
          importCompleted();
        }, Resources.XmlConfigurationsStorage_LoadParameters + " " + configuration.ModuleInfo.Name, true);

        samplingSavingGroupsViewModel.Comment = deserializedSavingObject.Comment;
        Locator.VisualController.ShowDialog(samplingSavingGroupsViewModel);
        return;
      }

      var savingContainerForAddress = deserializedSavingObject as SavingContainerForAddress;
      if (savingContainerForAddress != null)
      {
        // Matching below follows the same rules as LoadConfig's address branch: last tag segment
        // compared case-insensitively plus the parsed register address, first match only.
        var parameters = configuration.ParametersGroup.GetAllParametersFromParameterGroup();

        DialogSavingGroupsViewModel samplingSavingGroupsViewModel = null;

        var groups = new List<ISavingGroupInfo>();
        deserializedSavingObject.GroupNames.ForEach(x => groups.Add(new XmlSavingGroupInfo(x, null)));
        samplingSavingGroupsViewModel = new DialogSavingGroupsViewModel(groups, sample =>
        {
          foreach (var selectedGroup in samplingSavingGroupsViewModel.SelectedGroupInfos)
          {
            //ищем нашу группу
            var loadedParameters = savingContainerForAddress.SavingGroups.Find(x => x.GroupName == selectedGroup.Name);
            if (loadedParameters == null) continue;
            //в одной выбранной группе все параметры, они могут иметь следующие отличия (быть новее, быть старее, иметь другой тип, иметь больший или меньший размер)
            foreach (SavingContainerForAddress.TagValuePairForAddress loadedparam in loadedParameters.Parameters)
            {
              try
              {
                int address = int.Parse(loadedparam.Address, NumberStyles.Integer);
                bool isAssigned = false;
                foreach (IParameter parameter in parameters) //все параметры текущей конфигурации
                {
                  var tags = parameter.Tag.Split('.');
                  string tagName = tags[tags.Length - 1];
                  if (string.Equals(tagName, loadedparam.Tag, StringComparison.CurrentCultureIgnoreCase) && parameter.Register.Address == address)
                  {
                    try
                    {
                      parameter.CurrentValue = BytesStringParser.GetValueFromString(parameter.DataType.BaseType,
                                                                loadedparam.Value);
                    }
                    catch
                    {
                      parameter.CurrentValue = null;
                      throw new InvalidOperationException("Название параметра: '" + parameter.Name + "'."); //не обрабатываем тут, отображаем пользователю все ошибки загрузки
                    }
                    isAssigned = true;
                    break;
                  }
                }
                if (!isAssigned)
                {
                  throw new InvalidOperationException(string.Format(Resources.XmlConfigurationsStorage_ValueIsNotLoad, loadedparam.Tag));
                }
              }
              catch (Exception exception)
              {
                // Here failures are shown as warnings rather than errors and are also written to
                // the NLog logger with the tag and the stored address; the import continues and
                // importCompleted still runs.
                Locator.VisualController.ShowInfoMessage(
                  new InfoMessageData("Ошибка загрузки параметра с тэгом " + loadedparam.Tag + ". " + exception.Message,
                  EInfoMessageType.Warning, EDelayType.Long));
                NLog.LogManager.GetCurrentClassLogger().Error(exception, "Ошибка загрузки параметра с тэгом " + loadedparam.Tag + " адрес " + loadedparam.Address + ".");
              }
            }
          }
          importCompleted();
        }, Resources.XmlConfigurationsStorage_LoadParameters + " " + configuration.ModuleInfo.Name, true);

        samplingSavingGroupsViewModel.Comment = deserializedSavingObject.Comment;
        Locator.VisualController.ShowDialog(samplingSavingGroupsViewModel);
        return;
      }
    }
  }
}
