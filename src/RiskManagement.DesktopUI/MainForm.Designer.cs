using RiskManagement.DesktopUI.Controls;

namespace RiskManagement.DesktopUI;

public partial class MainForm
{
    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        panel4 = new Panel();
        toolStrip = new ToolStrip();
        assignDangersBySample = new ToolStripButton();
        dangersBatchAssign = new ToolStripButton();
        createProfStandardBySample = new ToolStripButton();
        dangersBatchUnlink = new ToolStripButton();
        toolStripSeparator1 = new ToolStripSeparator();
        toolStripLabel1 = new ToolStripLabel();
        globalProfStandard = new SimpleAutocompleteTextBox();
        dropGlobalProfStandard = new Button();
        tab = new TabControl();
        tabDirectories = new TabPage();
        directoriesTableLayoutPanel = new TableLayoutPanel();
        dangersSplitContainer = new SplitContainer();
        dangerList = new ListBox();
        dangersContextMenu = new ContextMenuStrip(components);
        panel1 = new Panel();
        label1 = new Label();
        dangerSearch = new TextBox();
        createDanger = new Button();
        dangerPanel = new Panel();
        label2 = new Label();
        dangerName = new TextBox();
        label21 = new Label();
        dangerCategory = new TextBox();
        dangerProfStandardCodeInput = new DirectoryItemGroup();
        dangerFactorsInput = new DirectoryItemGroup();
        dangerSourcesInput = new DirectoryItemGroup();
        dangerExposuresInput = new DirectoryItemGroup();
        dangerFrequencyInput = new DirectoryItemGroup();
        dangerConsequencesInput = new DirectoryItemGroup();
        dangerEstimationObjectsInput = new DirectoryItemGroup();
        dangerMeasuresInput = new DirectoryItemGroup();
        tabCompanies = new TabPage();
        companiesTableLayoutPanel = new TableLayoutPanel();
        companiesSplitContainer = new SplitContainer();
        companyTree = new TreeView();
        treeImages = new ImageList(components);
        panel3 = new Panel();
        label3 = new Label();
        companySearch = new TextBox();
        createCompany = new Button();
        companyPanel = new Panel();
        label4 = new Label();
        companyName = new TextBox();
        label9 = new Label();
        companyShortName = new TextBox();
        label5 = new Label();
        companyAddress = new TextBox();
        label28 = new Label();
        companyPhysicalAddress = new TextBox();
        label6 = new Label();
        companyInn = new TextBox();
        label22 = new Label();
        companyEmail = new TextBox();
        label23 = new Label();
        companyOkpo = new TextBox();
        label24 = new Label();
        companyOkogu = new TextBox();
        label25 = new Label();
        companyOkved = new TextBox();
        label26 = new Label();
        companyOkato = new TextBox();
        label7 = new Label();
        companyChiefPosition = new TextBox();
        label8 = new Label();
        companyChiefName = new TextBox();
        label10 = new Label();
        companyNote = new TextBox();
        addDepartment = new Button();
        manageCommissions = new Button();
        estimate = new Button();
        showStatistics = new Button();
        createReports = new Button();
        label27 = new Label();
        companyDangerEstimates = new DataGridView();
        departmentPanel = new Panel();
        label19 = new Label();
        departmentName = new TextBox();
        label18 = new Label();
        departmentAddress = new TextBox();
        label20 = new Label();
        departmentNote = new TextBox();
        addWorkplace = new Button();
        workplacePanel = new Panel();
        label11 = new Label();
        workplaceName = new TextBox();
        label12 = new Label();
        workplaceCode = new TextBox();
        label13 = new Label();
        workplaceClassifierCode = new TextBox();
        label14 = new Label();
        workplaceEmployeeCount = new NumericUpDown();
        label15 = new Label();
        workplaceProfStandardCode = new TextBox();
        workplaceProfStandardCodeSearch = new SimpleAutocompleteTextBox();
        label16 = new Label();
        panel5 = new Panel();
        checkWorkplaceDangers = new CheckBox();
        workplaceDangerSelector = new SimpleAutocompleteTextBox();
        appendWorkplaceDanger = new Button();
        workplaceDangers = new CheckedListBox();
        workplaceDangerPanel = new Panel();
        label17 = new Label();
        workplaceDangerName = new TextBox();
        workplaceDangerFactorsInput = new DirectoryItemGroup();
        workplaceDangerSourcesInput = new DirectoryItemGroup();
        workplaceDangerExposureInput = new DirectoryItemGroup();
        workplaceFrequencyInput = new DirectoryItemGroup();
        workplaceDangerConsequencesInput = new DirectoryItemGroup();
        workplaceEstimationObjectsInput = new DirectoryItemGroup();
        workplaceMeasuresInput = new DirectoryItemGroup();
        panel2 = new Panel();
        busyIndicator = new PictureBox();
        save = new Button();
        cancel = new Button();
        statusStrip = new StatusStrip();
        statusLabelVersion = new ToolStripStatusLabel();
        statusLabelUser = new ToolStripStatusLabel();
        errorProvider = new ErrorProvider(components);
        toolTip = new ToolTip(components);
        panel4.SuspendLayout();
        toolStrip.SuspendLayout();
        tab.SuspendLayout();
        tabDirectories.SuspendLayout();
        directoriesTableLayoutPanel.SuspendLayout();
        dangersSplitContainer.Panel1.SuspendLayout();
        dangersSplitContainer.Panel2.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)dangersSplitContainer).BeginInit();
        dangersSplitContainer.SuspendLayout();
        panel1.SuspendLayout();
        dangerPanel.SuspendLayout();
        tabCompanies.SuspendLayout();
        companiesTableLayoutPanel.SuspendLayout();
        companiesSplitContainer.Panel1.SuspendLayout();
        companiesSplitContainer.Panel2.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)companiesSplitContainer).BeginInit();
        companiesSplitContainer.SuspendLayout();
        panel3.SuspendLayout();
        companyPanel.SuspendLayout();
        departmentPanel.SuspendLayout();
        workplacePanel.SuspendLayout();
        panel5.SuspendLayout();
        workplaceDangerPanel.SuspendLayout();
        panel2.SuspendLayout();
        statusStrip.SuspendLayout();
        SuspendLayout();
        // 
        // panel4
        // 
        panel4.Controls.Add(toolStrip);
        panel4.Controls.Add(globalProfStandard);
        panel4.Controls.Add(dropGlobalProfStandard);
        panel4.Dock = DockStyle.Top;
        panel4.Location = new Point(0, 0);
        panel4.Name = "panel4";
        panel4.Padding = new Padding(0, 2, 2, 2);
        panel4.Size = new Size(1264, 30);
        panel4.TabIndex = 0;
        // 
        // toolStrip
        // 
        toolStrip.Dock = DockStyle.Fill;
        toolStrip.GripStyle = ToolStripGripStyle.Hidden;
        toolStrip.Items.AddRange(new ToolStripItem[] { assignDangersBySample, dangersBatchAssign, createProfStandardBySample, dangersBatchUnlink, toolStripSeparator1, toolStripLabel1 });
        toolStrip.Location = new Point(0, 2);
        toolStrip.Name = "toolStrip";
        toolStrip.Size = new Size(913, 26);
        toolStrip.TabIndex = 0;
        // 
        // assignDangersBySample
        // 
        assignDangersBySample.DisplayStyle = ToolStripItemDisplayStyle.Text;
        assignDangersBySample.Name = "assignDangersBySample";
        assignDangersBySample.Text = "Опасности по образцу";
        assignDangersBySample.Click += assignDangersBySample_Click;
        assignDangersBySample.ToolTipText = "Назначить профстандарту опасности другого профстандарта";
        // 
        // dangersBatchAssign
        // 
        dangersBatchAssign.DisplayStyle = ToolStripItemDisplayStyle.Text;
        dangersBatchAssign.Name = "dangersBatchAssign";
        dangersBatchAssign.Text = "Назначение опасностей";
        dangersBatchAssign.Click += dangersBatchAssign_Click;
        dangersBatchAssign.ToolTipText = "Назначить выбранные опасности выбранным профстандартам";
        // 
        // createProfStandardBySample
        // 
        createProfStandardBySample.DisplayStyle = ToolStripItemDisplayStyle.Text;
        createProfStandardBySample.Name = "createProfStandardBySample";
        createProfStandardBySample.Text = "Профстандарт по образцу";
        createProfStandardBySample.Click += createProfStandardBySample_Click;
        createProfStandardBySample.ToolTipText = "Создать профстандарт по образцу другого профстандарта";
        // 
        // dangersBatchUnlink
        // 
        dangersBatchUnlink.DisplayStyle = ToolStripItemDisplayStyle.Text;
        dangersBatchUnlink.Name = "dangersBatchUnlink";
        dangersBatchUnlink.Text = "Удаление связей";
        dangersBatchUnlink.Click += dangersBatchUnlink_Click;
        dangersBatchUnlink.ToolTipText = "Удалить связи опасностей с выбранными профстандартами";
        // 
        // toolStripSeparator1
        // 
        toolStripSeparator1.Name = "toolStripSeparator1";
        // 
        // toolStripLabel1
        // 
        toolStripLabel1.Alignment = ToolStripItemAlignment.Right;
        toolStripLabel1.Name = "toolStripLabel1";
        toolStripLabel1.Text = "Профстандарт:";
        // 
        // globalProfStandard
        // 
        globalProfStandard.AutocompleteItems = null;
        globalProfStandard.ClearInputOnItemSelect = true;
        globalProfStandard.Dock = DockStyle.Right;
        globalProfStandard.Location = new Point(913, 2);
        globalProfStandard.Name = "globalProfStandard";
        globalProfStandard.Placeholder = "Начните ввод...";
        globalProfStandard.Size = new Size(320, 23);
        globalProfStandard.TabIndex = 1;
        toolTip.SetToolTip(globalProfStandard, "Профстандарт, которому назначаются опасности справочника");
        // 
        // dropGlobalProfStandard
        // 
        dropGlobalProfStandard.Dock = DockStyle.Right;
        dropGlobalProfStandard.Location = new Point(1233, 2);
        dropGlobalProfStandard.Name = "dropGlobalProfStandard";
        dropGlobalProfStandard.Size = new Size(29, 24);
        dropGlobalProfStandard.TabIndex = 2;
        dropGlobalProfStandard.Text = "X";
        toolTip.SetToolTip(dropGlobalProfStandard, "Сбросить профстандарт");
        dropGlobalProfStandard.UseVisualStyleBackColor = true;
        // 
        // tab
        // 
        tab.Controls.Add(tabDirectories);
        tab.Controls.Add(tabCompanies);
        tab.Dock = DockStyle.Fill;
        tab.Location = new Point(0, 28);
        tab.Name = "tab";
        tab.SelectedIndex = 0;
        tab.Size = new Size(1264, 673);
        tab.TabIndex = 1;
        // 
        // tabDirectories
        // 
        tabDirectories.Controls.Add(directoriesTableLayoutPanel);
        tabDirectories.Location = new Point(4, 24);
        tabDirectories.Name = "tabDirectories";
        tabDirectories.Padding = new Padding(3);
        tabDirectories.Size = new Size(1256, 645);
        tabDirectories.TabIndex = 0;
        tabDirectories.Text = "Справочники";
        tabDirectories.UseVisualStyleBackColor = true;
        // 
        // directoriesTableLayoutPanel
        // 
        directoriesTableLayoutPanel.ColumnCount = 1;
        directoriesTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        directoriesTableLayoutPanel.Controls.Add(dangersSplitContainer, 0, 0);
        directoriesTableLayoutPanel.Dock = DockStyle.Fill;
        directoriesTableLayoutPanel.Location = new Point(3, 3);
        directoriesTableLayoutPanel.Name = "directoriesTableLayoutPanel";
        directoriesTableLayoutPanel.RowCount = 1;
        directoriesTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        directoriesTableLayoutPanel.Size = new Size(1250, 639);
        directoriesTableLayoutPanel.TabIndex = 0;
        // 
        // dangersSplitContainer
        // 
        dangersSplitContainer.Dock = DockStyle.Fill;
        dangersSplitContainer.FixedPanel = FixedPanel.Panel1;
        dangersSplitContainer.Location = new Point(3, 3);
        dangersSplitContainer.Name = "dangersSplitContainer";
        // 
        // dangersSplitContainer.Panel1
        // 
        dangersSplitContainer.Panel1.Controls.Add(dangerList);
        dangersSplitContainer.Panel1.Controls.Add(panel1);
        // 
        // dangersSplitContainer.Panel2
        // 
        dangersSplitContainer.Panel2.Controls.Add(dangerPanel);
        dangersSplitContainer.Size = new Size(1244, 633);
        dangersSplitContainer.SplitterDistance = 380;
        dangersSplitContainer.TabIndex = 0;
        // 
        // dangerList
        // 
        dangerList.ContextMenuStrip = dangersContextMenu;
        dangerList.Dock = DockStyle.Fill;
        dangerList.DrawMode = DrawMode.OwnerDrawFixed;
        dangerList.FormattingEnabled = true;
        dangerList.IntegralHeight = false;
        dangerList.ItemHeight = 17;
        dangerList.Location = new Point(0, 32);
        dangerList.Name = "dangerList";
        dangerList.SelectionMode = SelectionMode.MultiExtended;
        dangerList.Size = new Size(380, 601);
        dangerList.TabIndex = 1;
        dangerList.DrawItem += dangerList_DrawItem;
        dangerList.SelectedValueChanged += dangerList_SelectedValueChanged;
        // 
        // dangersContextMenu
        // 
        dangersContextMenu.Name = "dangersContextMenu";
        dangersContextMenu.Size = new Size(61, 4);
        // 
        // panel1
        // 
        panel1.Controls.Add(label1);
        panel1.Controls.Add(dangerSearch);
        panel1.Controls.Add(createDanger);
        panel1.Dock = DockStyle.Top;
        panel1.Location = new Point(0, 0);
        panel1.Name = "panel1";
        panel1.Size = new Size(380, 32);
        panel1.TabIndex = 0;
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Location = new Point(3, 8);
        label1.Name = "label1";
        label1.Size = new Size(37, 15);
        label1.TabIndex = 0;
        label1.Text = "Поиск";
        // 
        // dangerSearch
        // 
        dangerSearch.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        dangerSearch.Location = new Point(50, 4);
        dangerSearch.Name = "dangerSearch";
        dangerSearch.Size = new Size(234, 23);
        dangerSearch.TabIndex = 1;
        dangerSearch.KeyDown += dangerSearch_KeyDown;
        // 
        // createDanger
        // 
        createDanger.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        createDanger.Location = new Point(290, 3);
        createDanger.Name = "createDanger";
        createDanger.Size = new Size(87, 25);
        createDanger.TabIndex = 2;
        createDanger.Text = "Создать";
        createDanger.UseVisualStyleBackColor = true;
        createDanger.Click += createDanger_Click;
        // 
        // dangerPanel
        // 
        dangerPanel.Controls.Add(label2);
        dangerPanel.Controls.Add(dangerName);
        dangerPanel.Controls.Add(label21);
        dangerPanel.Controls.Add(dangerCategory);
        dangerPanel.Controls.Add(dangerProfStandardCodeInput);
        dangerPanel.Controls.Add(dangerFactorsInput);
        dangerPanel.Controls.Add(dangerSourcesInput);
        dangerPanel.Controls.Add(dangerExposuresInput);
        dangerPanel.Controls.Add(dangerFrequencyInput);
        dangerPanel.Controls.Add(dangerConsequencesInput);
        dangerPanel.Controls.Add(dangerEstimationObjectsInput);
        dangerPanel.Controls.Add(dangerMeasuresInput);
        dangerPanel.AutoScroll = true;
        dangerPanel.Dock = DockStyle.Fill;
        dangerPanel.Location = new Point(0, 0);
        dangerPanel.Name = "dangerPanel";
        dangerPanel.Size = new Size(860, 633);
        dangerPanel.TabIndex = 0;
        // 
        // label2
        // 
        label2.AutoSize = true;
        label2.Location = new Point(8, 9);
        label2.Name = "label2";
        label2.Size = new Size(86, 15);
        label2.TabIndex = 0;
        label2.Text = "Наименование";
        // 
        // dangerName
        // 
        dangerName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        dangerName.Location = new Point(110, 6);
        dangerName.Name = "dangerName";
        dangerName.Size = new Size(737, 23);
        dangerName.TabIndex = 1;
        // 
        // label21
        // 
        label21.AutoSize = true;
        label21.Location = new Point(8, 38);
        label21.Name = "label21";
        label21.Size = new Size(65, 15);
        label21.TabIndex = 2;
        label21.Text = "Категория";
        // 
        // dangerCategory
        // 
        dangerCategory.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        dangerCategory.Location = new Point(110, 35);
        dangerCategory.Name = "dangerCategory";
        dangerCategory.Size = new Size(737, 23);
        dangerCategory.TabIndex = 3;
        // 
        // dangerProfStandardCodeInput
        // 
        dangerProfStandardCodeInput.Location = new Point(8, 66);
        dangerProfStandardCodeInput.Name = "dangerProfStandardCodeInput";
        dangerProfStandardCodeInput.Size = new Size(416, 134);
        dangerProfStandardCodeInput.TabIndex = 4;
        dangerProfStandardCodeInput.Text = "Профстандарты";
        // 
        // dangerFactorsInput
        // 
        dangerFactorsInput.Location = new Point(432, 66);
        dangerFactorsInput.Name = "dangerFactorsInput";
        dangerFactorsInput.Size = new Size(416, 134);
        dangerFactorsInput.TabIndex = 5;
        dangerFactorsInput.Text = "Факторы опасности";
        // 
        // dangerSourcesInput
        // 
        dangerSourcesInput.Location = new Point(8, 206);
        dangerSourcesInput.Name = "dangerSourcesInput";
        dangerSourcesInput.Size = new Size(416, 134);
        dangerSourcesInput.TabIndex = 6;
        dangerSourcesInput.Text = "Источники опасности";
        // 
        // dangerExposuresInput
        // 
        dangerExposuresInput.Location = new Point(432, 206);
        dangerExposuresInput.Name = "dangerExposuresInput";
        dangerExposuresInput.Size = new Size(416, 134);
        dangerExposuresInput.TabIndex = 7;
        dangerExposuresInput.Text = "Факторы воздействия";
        // 
        // dangerFrequencyInput
        // 
        dangerFrequencyInput.Location = new Point(8, 346);
        dangerFrequencyInput.Name = "dangerFrequencyInput";
        dangerFrequencyInput.Size = new Size(416, 134);
        dangerFrequencyInput.TabIndex = 8;
        dangerFrequencyInput.Text = "Частота воздействия";
        // 
        // dangerConsequencesInput
        // 
        dangerConsequencesInput.Location = new Point(432, 346);
        dangerConsequencesInput.Name = "dangerConsequencesInput";
        dangerConsequencesInput.Size = new Size(416, 134);
        dangerConsequencesInput.TabIndex = 9;
        dangerConsequencesInput.Text = "Последствия";
        // 
        // dangerEstimationObjectsInput
        // 
        dangerEstimationObjectsInput.Location = new Point(8, 486);
        dangerEstimationObjectsInput.Name = "dangerEstimationObjectsInput";
        dangerEstimationObjectsInput.Size = new Size(416, 134);
        dangerEstimationObjectsInput.TabIndex = 10;
        dangerEstimationObjectsInput.Text = "Объекты оценки";
        // 
        // dangerMeasuresInput
        // 
        dangerMeasuresInput.Location = new Point(432, 486);
        dangerMeasuresInput.Name = "dangerMeasuresInput";
        dangerMeasuresInput.Size = new Size(416, 134);
        dangerMeasuresInput.TabIndex = 11;
        dangerMeasuresInput.Text = "Мероприятия";
        // 
        // tabCompanies
        // 
        tabCompanies.Controls.Add(companiesTableLayoutPanel);
        tabCompanies.Location = new Point(4, 24);
        tabCompanies.Name = "tabCompanies";
        tabCompanies.Padding = new Padding(3);
        tabCompanies.Size = new Size(1256, 645);
        tabCompanies.TabIndex = 1;
        tabCompanies.Text = "Организации";
        tabCompanies.UseVisualStyleBackColor = true;
        // 
        // companiesTableLayoutPanel
        // 
        companiesTableLayoutPanel.ColumnCount = 1;
        companiesTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        companiesTableLayoutPanel.Controls.Add(companiesSplitContainer, 0, 0);
        companiesTableLayoutPanel.Dock = DockStyle.Fill;
        companiesTableLayoutPanel.Location = new Point(3, 3);
        companiesTableLayoutPanel.Name = "companiesTableLayoutPanel";
        companiesTableLayoutPanel.RowCount = 1;
        companiesTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        companiesTableLayoutPanel.Size = new Size(1250, 639);
        companiesTableLayoutPanel.TabIndex = 0;
        // 
        // companiesSplitContainer
        // 
        companiesSplitContainer.Dock = DockStyle.Fill;
        companiesSplitContainer.FixedPanel = FixedPanel.Panel1;
        companiesSplitContainer.Location = new Point(3, 3);
        companiesSplitContainer.Name = "companiesSplitContainer";
        // 
        // companiesSplitContainer.Panel1
        // 
        companiesSplitContainer.Panel1.Controls.Add(companyTree);
        companiesSplitContainer.Panel1.Controls.Add(panel3);
        // 
        // companiesSplitContainer.Panel2
        // 
        companiesSplitContainer.Panel2.Controls.Add(companyPanel);
        companiesSplitContainer.Panel2.Controls.Add(departmentPanel);
        companiesSplitContainer.Panel2.Controls.Add(workplacePanel);
        companiesSplitContainer.Panel2.Controls.Add(workplaceDangerPanel);
        companiesSplitContainer.Size = new Size(1244, 633);
        companiesSplitContainer.SplitterDistance = 380;
        companiesSplitContainer.TabIndex = 0;
        // 
        // companyTree
        // 
        companyTree.Dock = DockStyle.Fill;
        companyTree.HideSelection = false;
        companyTree.ImageIndex = 0;
        companyTree.ImageList = treeImages;
        companyTree.Location = new Point(0, 32);
        companyTree.Name = "companyTree";
        companyTree.SelectedImageIndex = 0;
        companyTree.Size = new Size(380, 601);
        companyTree.TabIndex = 1;
        companyTree.AfterSelect += companyTree_AfterSelect;
        // 
        // treeImages
        // 
        treeImages.ColorDepth = ColorDepth.Depth32Bit;
        treeImages.ImageSize = new Size(16, 16);
        treeImages.TransparentColor = Color.Transparent;
        treeImages.Images.Add("company", Properties.Resources.company);
        treeImages.Images.Add("department", Properties.Resources.department);
        treeImages.Images.Add("workplace", Properties.Resources.workplace);
        treeImages.Images.Add("danger", Properties.Resources.danger);
        // 
        // panel3
        // 
        panel3.Controls.Add(label3);
        panel3.Controls.Add(companySearch);
        panel3.Controls.Add(createCompany);
        panel3.Dock = DockStyle.Top;
        panel3.Location = new Point(0, 0);
        panel3.Name = "panel3";
        panel3.Size = new Size(380, 32);
        panel3.TabIndex = 0;
        // 
        // label3
        // 
        label3.AutoSize = true;
        label3.Location = new Point(3, 8);
        label3.Name = "label3";
        label3.Size = new Size(37, 15);
        label3.TabIndex = 0;
        label3.Text = "Поиск";
        // 
        // companySearch
        // 
        companySearch.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        companySearch.Location = new Point(50, 4);
        companySearch.Name = "companySearch";
        companySearch.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
        companySearch.AutoCompleteSource = AutoCompleteSource.CustomSource;
        companySearch.Size = new Size(234, 23);
        companySearch.TabIndex = 1;
        companySearch.KeyDown += companySearch_KeyDown;
        // 
        // createCompany
        // 
        createCompany.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        createCompany.Location = new Point(290, 3);
        createCompany.Name = "createCompany";
        createCompany.Size = new Size(87, 25);
        createCompany.TabIndex = 2;
        createCompany.Text = "Создать";
        createCompany.UseVisualStyleBackColor = true;
        createCompany.Click += createCompany_Click;
        // 
        // companyPanel
        // 
        companyPanel.Controls.Add(label4);
        companyPanel.Controls.Add(companyName);
        companyPanel.Controls.Add(label9);
        companyPanel.Controls.Add(companyShortName);
        companyPanel.Controls.Add(label5);
        companyPanel.Controls.Add(companyAddress);
        companyPanel.Controls.Add(label28);
        companyPanel.Controls.Add(companyPhysicalAddress);
        companyPanel.Controls.Add(label6);
        companyPanel.Controls.Add(companyInn);
        companyPanel.Controls.Add(label22);
        companyPanel.Controls.Add(companyEmail);
        companyPanel.Controls.Add(label23);
        companyPanel.Controls.Add(companyOkpo);
        companyPanel.Controls.Add(label24);
        companyPanel.Controls.Add(companyOkogu);
        companyPanel.Controls.Add(label25);
        companyPanel.Controls.Add(companyOkved);
        companyPanel.Controls.Add(label26);
        companyPanel.Controls.Add(companyOkato);
        companyPanel.Controls.Add(label7);
        companyPanel.Controls.Add(companyChiefPosition);
        companyPanel.Controls.Add(label8);
        companyPanel.Controls.Add(companyChiefName);
        companyPanel.Controls.Add(label10);
        companyPanel.Controls.Add(companyNote);
        companyPanel.Controls.Add(addDepartment);
        companyPanel.Controls.Add(manageCommissions);
        companyPanel.Controls.Add(estimate);
        companyPanel.Controls.Add(showStatistics);
        companyPanel.Controls.Add(createReports);
        companyPanel.Controls.Add(label27);
        companyPanel.Controls.Add(companyDangerEstimates);
        companyPanel.AutoScroll = true;
        companyPanel.Dock = DockStyle.Fill;
        companyPanel.Location = new Point(0, 0);
        companyPanel.Name = "companyPanel";
        companyPanel.Size = new Size(860, 633);
        companyPanel.TabIndex = 0;
        companyPanel.Visible = false;
        // 
        // label4
        // 
        label4.AutoSize = true;
        label4.Location = new Point(8, 12);
        label4.Name = "label4";
        label4.Size = new Size(86, 15);
        label4.TabIndex = 0;
        label4.Text = "Наименование";
        // 
        // companyName
        // 
        companyName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        companyName.Location = new Point(180, 9);
        companyName.Name = "companyName";
        companyName.Size = new Size(667, 23);
        companyName.TabIndex = 1;
        // 
        // label9
        // 
        label9.AutoSize = true;
        label9.Location = new Point(8, 41);
        label9.Name = "label9";
        label9.Size = new Size(142, 15);
        label9.TabIndex = 2;
        label9.Text = "Краткое наименование";
        // 
        // companyShortName
        // 
        companyShortName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        companyShortName.Location = new Point(180, 38);
        companyShortName.Name = "companyShortName";
        companyShortName.Size = new Size(667, 23);
        companyShortName.TabIndex = 3;
        // 
        // label5
        // 
        label5.AutoSize = true;
        label5.Location = new Point(8, 70);
        label5.Name = "label5";
        label5.Size = new Size(121, 15);
        label5.TabIndex = 4;
        label5.Text = "Юридический адрес";
        // 
        // companyAddress
        // 
        companyAddress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        companyAddress.Location = new Point(180, 67);
        companyAddress.Name = "companyAddress";
        companyAddress.Size = new Size(667, 23);
        companyAddress.TabIndex = 5;
        // 
        // label28
        // 
        label28.AutoSize = true;
        label28.Location = new Point(8, 99);
        label28.Name = "label28";
        label28.Size = new Size(121, 15);
        label28.TabIndex = 6;
        label28.Text = "Фактический адрес";
        // 
        // companyPhysicalAddress
        // 
        companyPhysicalAddress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        companyPhysicalAddress.Location = new Point(180, 96);
        companyPhysicalAddress.Name = "companyPhysicalAddress";
        companyPhysicalAddress.Size = new Size(667, 23);
        companyPhysicalAddress.TabIndex = 7;
        // 
        // label6
        // 
        label6.AutoSize = true;
        label6.Location = new Point(8, 128);
        label6.Name = "label6";
        label6.Size = new Size(23, 15);
        label6.TabIndex = 8;
        label6.Text = "ИНН";
        // 
        // companyInn
        // 
        companyInn.Location = new Point(180, 125);
        companyInn.Name = "companyInn";
        companyInn.Size = new Size(240, 23);
        companyInn.TabIndex = 9;
        // 
        // label22
        // 
        label22.AutoSize = true;
        label22.Location = new Point(440, 128);
        label22.Name = "label22";
        label22.Size = new Size(65, 15);
        label22.TabIndex = 10;
        label22.Text = "Эл. почта";
        // 
        // companyEmail
        // 
        companyEmail.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        companyEmail.Location = new Point(530, 125);
        companyEmail.Name = "companyEmail";
        companyEmail.Size = new Size(317, 23);
        companyEmail.TabIndex = 11;
        // 
        // label23
        // 
        label23.AutoSize = true;
        label23.Location = new Point(8, 157);
        label23.Name = "label23";
        label23.Size = new Size(30, 15);
        label23.TabIndex = 12;
        label23.Text = "ОКПО";
        // 
        // companyOkpo
        // 
        companyOkpo.Location = new Point(180, 154);
        companyOkpo.Name = "companyOkpo";
        companyOkpo.Size = new Size(240, 23);
        companyOkpo.TabIndex = 13;
        // 
        // label24
        // 
        label24.AutoSize = true;
        label24.Location = new Point(440, 157);
        label24.Name = "label24";
        label24.Size = new Size(37, 15);
        label24.TabIndex = 14;
        label24.Text = "ОКОГУ";
        // 
        // companyOkogu
        // 
        companyOkogu.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        companyOkogu.Location = new Point(530, 154);
        companyOkogu.Name = "companyOkogu";
        companyOkogu.Size = new Size(317, 23);
        companyOkogu.TabIndex = 15;
        // 
        // label25
        // 
        label25.AutoSize = true;
        label25.Location = new Point(8, 186);
        label25.Name = "label25";
        label25.Size = new Size(37, 15);
        label25.TabIndex = 16;
        label25.Text = "ОКВЭД";
        // 
        // companyOkved
        // 
        companyOkved.Location = new Point(180, 183);
        companyOkved.Name = "companyOkved";
        companyOkved.Size = new Size(240, 23);
        companyOkved.TabIndex = 17;
        // 
        // label26
        // 
        label26.AutoSize = true;
        label26.Location = new Point(440, 186);
        label26.Name = "label26";
        label26.Size = new Size(37, 15);
        label26.TabIndex = 18;
        label26.Text = "ОКАТО";
        // 
        // companyOkato
        // 
        companyOkato.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        companyOkato.Location = new Point(530, 183);
        companyOkato.Name = "companyOkato";
        companyOkato.Size = new Size(317, 23);
        companyOkato.TabIndex = 19;
        // 
        // label7
        // 
        label7.AutoSize = true;
        label7.Location = new Point(8, 215);
        label7.Name = "label7";
        label7.Size = new Size(156, 15);
        label7.TabIndex = 20;
        label7.Text = "Должность руководителя";
        // 
        // companyChiefPosition
        // 
        companyChiefPosition.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        companyChiefPosition.Location = new Point(180, 212);
        companyChiefPosition.Name = "companyChiefPosition";
        companyChiefPosition.Size = new Size(667, 23);
        companyChiefPosition.TabIndex = 21;
        // 
        // label8
        // 
        label8.AutoSize = true;
        label8.Location = new Point(8, 244);
        label8.Name = "label8";
        label8.Size = new Size(114, 15);
        label8.TabIndex = 22;
        label8.Text = "ФИО руководителя";
        // 
        // companyChiefName
        // 
        companyChiefName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        companyChiefName.Location = new Point(180, 241);
        companyChiefName.Name = "companyChiefName";
        companyChiefName.Size = new Size(667, 23);
        companyChiefName.TabIndex = 23;
        // 
        // label10
        // 
        label10.AutoSize = true;
        label10.Location = new Point(8, 273);
        label10.Name = "label10";
        label10.Size = new Size(72, 15);
        label10.TabIndex = 24;
        label10.Text = "Примечание";
        // 
        // companyNote
        // 
        companyNote.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        companyNote.Location = new Point(180, 270);
        companyNote.Name = "companyNote";
        companyNote.Size = new Size(667, 23);
        companyNote.TabIndex = 25;
        // 
        // addDepartment
        // 
        addDepartment.Location = new Point(8, 303);
        addDepartment.Name = "addDepartment";
        addDepartment.Size = new Size(170, 25);
        addDepartment.TabIndex = 26;
        addDepartment.Text = "Добавить подразделение";
        addDepartment.UseVisualStyleBackColor = true;
        addDepartment.Click += addDepartment_Click;
        // 
        // manageCommissions
        // 
        manageCommissions.Location = new Point(184, 303);
        manageCommissions.Name = "manageCommissions";
        manageCommissions.Size = new Size(100, 25);
        manageCommissions.TabIndex = 27;
        manageCommissions.Text = "Комиссии";
        manageCommissions.UseVisualStyleBackColor = true;
        manageCommissions.Click += manageCommissions_Click;
        // 
        // estimate
        // 
        estimate.Location = new Point(290, 303);
        estimate.Name = "estimate";
        estimate.Size = new Size(120, 25);
        estimate.TabIndex = 28;
        estimate.Text = "Оценить риски";
        estimate.UseVisualStyleBackColor = true;
        estimate.Click += estimate_Click;
        // 
        // showStatistics
        // 
        showStatistics.Location = new Point(416, 303);
        showStatistics.Name = "showStatistics";
        showStatistics.Size = new Size(100, 25);
        showStatistics.TabIndex = 29;
        showStatistics.Text = "Статистика";
        showStatistics.UseVisualStyleBackColor = true;
        showStatistics.Click += showStatistics_Click;
        // 
        // createReports
        // 
        createReports.Location = new Point(522, 303);
        createReports.Name = "createReports";
        createReports.Size = new Size(150, 25);
        createReports.TabIndex = 30;
        createReports.Text = "Сформировать отчёты";
        createReports.UseVisualStyleBackColor = true;
        createReports.Click += createReports_Click;
        // 
        // label27
        // 
        label27.AutoSize = true;
        label27.Location = new Point(8, 337);
        label27.Name = "label27";
        label27.Size = new Size(191, 15);
        label27.TabIndex = 31;
        label27.Text = "Оценка рисков по опасностям";
        // 
        // companyDangerEstimates
        // 
        companyDangerEstimates.AllowUserToAddRows = false;
        companyDangerEstimates.AllowUserToDeleteRows = false;
        companyDangerEstimates.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        companyDangerEstimates.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        companyDangerEstimates.Location = new Point(8, 357);
        companyDangerEstimates.Name = "companyDangerEstimates";
        companyDangerEstimates.ReadOnly = true;
        companyDangerEstimates.RowHeadersWidth = 300;
        companyDangerEstimates.Size = new Size(839, 268);
        companyDangerEstimates.TabIndex = 32;
        // 
        // departmentPanel
        // 
        departmentPanel.Controls.Add(label19);
        departmentPanel.Controls.Add(departmentName);
        departmentPanel.Controls.Add(label18);
        departmentPanel.Controls.Add(departmentAddress);
        departmentPanel.Controls.Add(label20);
        departmentPanel.Controls.Add(departmentNote);
        departmentPanel.Controls.Add(addWorkplace);
        departmentPanel.Dock = DockStyle.Fill;
        departmentPanel.Location = new Point(0, 0);
        departmentPanel.Name = "departmentPanel";
        departmentPanel.Size = new Size(860, 633);
        departmentPanel.TabIndex = 1;
        departmentPanel.Visible = false;
        // 
        // label19
        // 
        label19.AutoSize = true;
        label19.Location = new Point(8, 12);
        label19.Name = "label19";
        label19.Size = new Size(86, 15);
        label19.TabIndex = 0;
        label19.Text = "Наименование";
        // 
        // departmentName
        // 
        departmentName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        departmentName.Location = new Point(180, 9);
        departmentName.Name = "departmentName";
        departmentName.Size = new Size(667, 23);
        departmentName.TabIndex = 1;
        // 
        // label18
        // 
        label18.AutoSize = true;
        label18.Location = new Point(8, 41);
        label18.Name = "label18";
        label18.Size = new Size(37, 15);
        label18.TabIndex = 2;
        label18.Text = "Адрес";
        // 
        // departmentAddress
        // 
        departmentAddress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        departmentAddress.Location = new Point(180, 38);
        departmentAddress.Name = "departmentAddress";
        departmentAddress.Size = new Size(667, 23);
        departmentAddress.TabIndex = 3;
        // 
        // label20
        // 
        label20.AutoSize = true;
        label20.Location = new Point(8, 70);
        label20.Name = "label20";
        label20.Size = new Size(72, 15);
        label20.TabIndex = 4;
        label20.Text = "Примечание";
        // 
        // departmentNote
        // 
        departmentNote.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        departmentNote.Location = new Point(180, 67);
        departmentNote.Name = "departmentNote";
        departmentNote.Size = new Size(667, 23);
        departmentNote.TabIndex = 5;
        // 
        // addWorkplace
        // 
        addWorkplace.Location = new Point(8, 100);
        addWorkplace.Name = "addWorkplace";
        addWorkplace.Size = new Size(170, 25);
        addWorkplace.TabIndex = 6;
        addWorkplace.Text = "Добавить рабочее место";
        addWorkplace.UseVisualStyleBackColor = true;
        addWorkplace.Click += addWorkplace_Click;
        // 
        // workplacePanel
        // 
        workplacePanel.Controls.Add(label11);
        workplacePanel.Controls.Add(workplaceName);
        workplacePanel.Controls.Add(label12);
        workplacePanel.Controls.Add(workplaceCode);
        workplacePanel.Controls.Add(label13);
        workplacePanel.Controls.Add(workplaceClassifierCode);
        workplacePanel.Controls.Add(label14);
        workplacePanel.Controls.Add(workplaceEmployeeCount);
        workplacePanel.Controls.Add(label15);
        workplacePanel.Controls.Add(workplaceProfStandardCode);
        workplacePanel.Controls.Add(workplaceProfStandardCodeSearch);
        workplacePanel.Controls.Add(label16);
        workplacePanel.Controls.Add(panel5);
        workplacePanel.Controls.Add(workplaceDangers);
        workplacePanel.Dock = DockStyle.Fill;
        workplacePanel.Location = new Point(0, 0);
        workplacePanel.Name = "workplacePanel";
        workplacePanel.Size = new Size(860, 633);
        workplacePanel.TabIndex = 2;
        workplacePanel.Visible = false;
        // 
        // label11
        // 
        label11.AutoSize = true;
        label11.Location = new Point(8, 12);
        label11.Name = "label11";
        label11.Size = new Size(86, 15);
        label11.TabIndex = 0;
        label11.Text = "Наименование";
        // 
        // workplaceName
        // 
        workplaceName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        workplaceName.Location = new Point(180, 9);
        workplaceName.Name = "workplaceName";
        workplaceName.Size = new Size(667, 23);
        workplaceName.TabIndex = 1;
        // 
        // label12
        // 
        label12.AutoSize = true;
        label12.Location = new Point(8, 41);
        label12.Name = "label12";
        label12.Size = new Size(23, 15);
        label12.TabIndex = 2;
        label12.Text = "Код";
        // 
        // workplaceCode
        // 
        workplaceCode.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        workplaceCode.Location = new Point(180, 38);
        workplaceCode.Name = "workplaceCode";
        workplaceCode.Size = new Size(667, 23);
        workplaceCode.TabIndex = 3;
        // 
        // label13
        // 
        label13.AutoSize = true;
        label13.Location = new Point(8, 70);
        label13.Name = "label13";
        label13.Size = new Size(149, 15);
        label13.TabIndex = 4;
        label13.Text = "Код по классификатору";
        // 
        // workplaceClassifierCode
        // 
        workplaceClassifierCode.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        workplaceClassifierCode.Location = new Point(180, 67);
        workplaceClassifierCode.Name = "workplaceClassifierCode";
        workplaceClassifierCode.Size = new Size(667, 23);
        workplaceClassifierCode.TabIndex = 5;
        // 
        // label14
        // 
        label14.AutoSize = true;
        label14.Location = new Point(8, 99);
        label14.Name = "label14";
        label14.Size = new Size(156, 15);
        label14.TabIndex = 6;
        label14.Text = "Численность работников";
        // 
        // workplaceEmployeeCount
        // 
        workplaceEmployeeCount.Location = new Point(180, 96);
        workplaceEmployeeCount.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
        workplaceEmployeeCount.Name = "workplaceEmployeeCount";
        workplaceEmployeeCount.Size = new Size(120, 23);
        workplaceEmployeeCount.TabIndex = 7;
        // 
        // label15
        // 
        label15.AutoSize = true;
        label15.Location = new Point(8, 128);
        label15.Name = "label15";
        label15.Size = new Size(86, 15);
        label15.TabIndex = 8;
        label15.Text = "Профстандарт";
        // 
        // workplaceProfStandardCode
        // 
        workplaceProfStandardCode.Location = new Point(180, 125);
        workplaceProfStandardCode.Name = "workplaceProfStandardCode";
        workplaceProfStandardCode.ReadOnly = true;
        workplaceProfStandardCode.Size = new Size(330, 23);
        workplaceProfStandardCode.TabIndex = 9;
        // 
        // workplaceProfStandardCodeSearch
        // 
        workplaceProfStandardCodeSearch.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        workplaceProfStandardCodeSearch.AutocompleteItems = null;
        workplaceProfStandardCodeSearch.ClearInputOnItemSelect = true;
        workplaceProfStandardCodeSearch.Location = new Point(516, 125);
        workplaceProfStandardCodeSearch.Name = "workplaceProfStandardCodeSearch";
        workplaceProfStandardCodeSearch.Placeholder = "Выбор профстандарта...";
        workplaceProfStandardCodeSearch.Size = new Size(331, 23);
        workplaceProfStandardCodeSearch.TabIndex = 10;
        // 
        // label16
        // 
        label16.AutoSize = true;
        label16.Location = new Point(8, 158);
        label16.Name = "label16";
        label16.Size = new Size(65, 15);
        label16.TabIndex = 11;
        label16.Text = "Опасности";
        // 
        // panel5
        // 
        panel5.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        panel5.BackColor = SystemColors.ScrollBar;
        panel5.Controls.Add(checkWorkplaceDangers);
        panel5.Controls.Add(workplaceDangerSelector);
        panel5.Controls.Add(appendWorkplaceDanger);
        panel5.Location = new Point(8, 178);
        panel5.Name = "panel5";
        panel5.Size = new Size(839, 27);
        panel5.TabIndex = 12;
        // 
        // checkWorkplaceDangers
        // 
        checkWorkplaceDangers.AutoSize = true;
        checkWorkplaceDangers.Location = new Point(3, 6);
        checkWorkplaceDangers.Name = "checkWorkplaceDangers";
        checkWorkplaceDangers.Size = new Size(15, 14);
        checkWorkplaceDangers.TabIndex = 0;
        checkWorkplaceDangers.ThreeState = false;
        toolTip.SetToolTip(checkWorkplaceDangers, "Отметить все опасности");
        checkWorkplaceDangers.UseVisualStyleBackColor = true;
        // 
        // workplaceDangerSelector
        // 
        workplaceDangerSelector.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        workplaceDangerSelector.AutocompleteItems = null;
        workplaceDangerSelector.ClearInputOnItemSelect = true;
        workplaceDangerSelector.Location = new Point(22, 2);
        workplaceDangerSelector.Name = "workplaceDangerSelector";
        workplaceDangerSelector.Placeholder = "Добавление опасности...";
        workplaceDangerSelector.Size = new Size(722, 23);
        workplaceDangerSelector.TabIndex = 1;
        // 
        // appendWorkplaceDanger
        // 
        appendWorkplaceDanger.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        appendWorkplaceDanger.Location = new Point(750, 1);
        appendWorkplaceDanger.Name = "appendWorkplaceDanger";
        appendWorkplaceDanger.Size = new Size(86, 25);
        appendWorkplaceDanger.TabIndex = 2;
        appendWorkplaceDanger.Text = "Добавить";
        appendWorkplaceDanger.UseVisualStyleBackColor = true;
        // 
        // workplaceDangers
        // 
        workplaceDangers.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        workplaceDangers.FormattingEnabled = true;
        workplaceDangers.IntegralHeight = false;
        workplaceDangers.Location = new Point(8, 205);
        workplaceDangers.Name = "workplaceDangers";
        workplaceDangers.Size = new Size(839, 420);
        workplaceDangers.TabIndex = 13;
        // 
        // workplaceDangerPanel
        // 
        workplaceDangerPanel.Controls.Add(label17);
        workplaceDangerPanel.Controls.Add(workplaceDangerName);
        workplaceDangerPanel.Controls.Add(workplaceDangerFactorsInput);
        workplaceDangerPanel.Controls.Add(workplaceDangerSourcesInput);
        workplaceDangerPanel.Controls.Add(workplaceDangerExposureInput);
        workplaceDangerPanel.Controls.Add(workplaceFrequencyInput);
        workplaceDangerPanel.Controls.Add(workplaceDangerConsequencesInput);
        workplaceDangerPanel.Controls.Add(workplaceEstimationObjectsInput);
        workplaceDangerPanel.Controls.Add(workplaceMeasuresInput);
        workplaceDangerPanel.AutoScroll = true;
        workplaceDangerPanel.Dock = DockStyle.Fill;
        workplaceDangerPanel.Location = new Point(0, 0);
        workplaceDangerPanel.Name = "workplaceDangerPanel";
        workplaceDangerPanel.Size = new Size(860, 633);
        workplaceDangerPanel.TabIndex = 3;
        workplaceDangerPanel.Visible = false;
        // 
        // label17
        // 
        label17.AutoSize = true;
        label17.Location = new Point(8, 9);
        label17.Name = "label17";
        label17.Size = new Size(86, 15);
        label17.TabIndex = 0;
        label17.Text = "Наименование";
        // 
        // workplaceDangerName
        // 
        workplaceDangerName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        workplaceDangerName.Location = new Point(110, 6);
        workplaceDangerName.Name = "workplaceDangerName";
        workplaceDangerName.Size = new Size(737, 23);
        workplaceDangerName.TabIndex = 1;
        // 
        // workplaceDangerFactorsInput
        // 
        workplaceDangerFactorsInput.Location = new Point(8, 37);
        workplaceDangerFactorsInput.Name = "workplaceDangerFactorsInput";
        workplaceDangerFactorsInput.Size = new Size(416, 134);
        workplaceDangerFactorsInput.TabIndex = 2;
        workplaceDangerFactorsInput.Text = "Факторы опасности";
        // 
        // workplaceDangerSourcesInput
        // 
        workplaceDangerSourcesInput.Location = new Point(432, 37);
        workplaceDangerSourcesInput.Name = "workplaceDangerSourcesInput";
        workplaceDangerSourcesInput.Size = new Size(416, 134);
        workplaceDangerSourcesInput.TabIndex = 3;
        workplaceDangerSourcesInput.Text = "Источники опасности";
        // 
        // workplaceDangerExposureInput
        // 
        workplaceDangerExposureInput.Location = new Point(8, 177);
        workplaceDangerExposureInput.Name = "workplaceDangerExposureInput";
        workplaceDangerExposureInput.Size = new Size(416, 134);
        workplaceDangerExposureInput.TabIndex = 4;
        workplaceDangerExposureInput.Text = "Факторы воздействия";
        // 
        // workplaceFrequencyInput
        // 
        workplaceFrequencyInput.Location = new Point(432, 177);
        workplaceFrequencyInput.Name = "workplaceFrequencyInput";
        workplaceFrequencyInput.Size = new Size(416, 134);
        workplaceFrequencyInput.TabIndex = 5;
        workplaceFrequencyInput.Text = "Частота воздействия";
        // 
        // workplaceDangerConsequencesInput
        // 
        workplaceDangerConsequencesInput.Location = new Point(8, 317);
        workplaceDangerConsequencesInput.Name = "workplaceDangerConsequencesInput";
        workplaceDangerConsequencesInput.Size = new Size(416, 134);
        workplaceDangerConsequencesInput.TabIndex = 6;
        workplaceDangerConsequencesInput.Text = "Последствия";
        // 
        // workplaceEstimationObjectsInput
        // 
        workplaceEstimationObjectsInput.Location = new Point(432, 317);
        workplaceEstimationObjectsInput.Name = "workplaceEstimationObjectsInput";
        workplaceEstimationObjectsInput.Size = new Size(416, 134);
        workplaceEstimationObjectsInput.TabIndex = 7;
        workplaceEstimationObjectsInput.Text = "Объекты оценки";
        // 
        // workplaceMeasuresInput
        // 
        workplaceMeasuresInput.Location = new Point(8, 457);
        workplaceMeasuresInput.Name = "workplaceMeasuresInput";
        workplaceMeasuresInput.Size = new Size(416, 134);
        workplaceMeasuresInput.TabIndex = 8;
        workplaceMeasuresInput.Text = "Мероприятия";
        // 
        // panel2
        // 
        panel2.Controls.Add(busyIndicator);
        panel2.Controls.Add(save);
        panel2.Controls.Add(cancel);
        panel2.Dock = DockStyle.Bottom;
        panel2.Location = new Point(0, 701);
        panel2.Name = "panel2";
        panel2.Size = new Size(1264, 38);
        panel2.TabIndex = 2;
        // 
        // busyIndicator
        // 
        busyIndicator.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        busyIndicator.Enabled = false;
        busyIndicator.Image = Properties.Resources.busy;
        busyIndicator.Location = new Point(1050, 8);
        busyIndicator.Name = "busyIndicator";
        busyIndicator.Size = new Size(24, 24);
        busyIndicator.SizeMode = PictureBoxSizeMode.CenterImage;
        busyIndicator.TabIndex = 0;
        busyIndicator.TabStop = false;
        toolTip.SetToolTip(busyIndicator, "Выполняется операция...");
        busyIndicator.Visible = false;
        // 
        // save
        // 
        save.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        save.Enabled = false;
        save.Location = new Point(1080, 7);
        save.Name = "save";
        save.Size = new Size(88, 25);
        save.TabIndex = 0;
        save.Text = "Сохранить";
        save.UseVisualStyleBackColor = true;
        save.Click += save_Click;
        // 
        // cancel
        // 
        cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        cancel.Enabled = false;
        cancel.Location = new Point(1172, 7);
        cancel.Name = "cancel";
        cancel.Size = new Size(88, 25);
        cancel.TabIndex = 1;
        cancel.Text = "Отменить";
        cancel.UseVisualStyleBackColor = true;
        cancel.Click += cancel_Click;
        // 
        // statusStrip
        // 
        statusStrip.Items.AddRange(new ToolStripItem[] { statusLabelVersion, statusLabelUser });
        statusStrip.Location = new Point(0, 739);
        statusStrip.Name = "statusStrip";
        statusStrip.Size = new Size(1264, 22);
        statusStrip.TabIndex = 3;
        // 
        // statusLabelVersion
        // 
        statusLabelVersion.Name = "statusLabelVersion";
        statusLabelVersion.Size = new Size(1119, 17);
        statusLabelVersion.Spring = true;
        statusLabelVersion.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // statusLabelUser
        // 
        statusLabelUser.Name = "statusLabelUser";
        statusLabelUser.Size = new Size(130, 17);
        // 
        // errorProvider
        // 
        errorProvider.ContainerControl = this;
        // 
        // MainForm
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(1264, 761);
        Controls.Add(tab);
        Controls.Add(panel2);
        Controls.Add(panel4);
        Controls.Add(statusStrip);
        MinimumSize = new Size(1024, 600);
        Name = "MainForm";
        StartPosition = FormStartPosition.CenterScreen;
        Text = FORM_TITLE;
        FormClosing += MainForm_FormClosing;
        statusStrip.ResumeLayout(false);
        statusStrip.PerformLayout();
        panel2.ResumeLayout(false);
        workplaceDangerPanel.ResumeLayout(false);
        workplaceDangerPanel.PerformLayout();
        panel5.ResumeLayout(false);
        panel5.PerformLayout();
        workplacePanel.ResumeLayout(false);
        workplacePanel.PerformLayout();
        departmentPanel.ResumeLayout(false);
        departmentPanel.PerformLayout();
        companyPanel.ResumeLayout(false);
        companyPanel.PerformLayout();
        panel3.ResumeLayout(false);
        panel3.PerformLayout();
        companiesSplitContainer.Panel1.ResumeLayout(false);
        companiesSplitContainer.Panel1.PerformLayout();
        companiesSplitContainer.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)companiesSplitContainer).EndInit();
        companiesSplitContainer.ResumeLayout(false);
        companiesTableLayoutPanel.ResumeLayout(false);
        tabCompanies.ResumeLayout(false);
        dangerPanel.ResumeLayout(false);
        dangerPanel.PerformLayout();
        panel1.ResumeLayout(false);
        panel1.PerformLayout();
        dangersSplitContainer.Panel1.ResumeLayout(false);
        dangersSplitContainer.Panel1.PerformLayout();
        dangersSplitContainer.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)dangersSplitContainer).EndInit();
        dangersSplitContainer.ResumeLayout(false);
        directoriesTableLayoutPanel.ResumeLayout(false);
        tabDirectories.ResumeLayout(false);
        tab.ResumeLayout(false);
        toolStrip.ResumeLayout(false);
        toolStrip.PerformLayout();
        panel4.ResumeLayout(false);
        panel4.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
