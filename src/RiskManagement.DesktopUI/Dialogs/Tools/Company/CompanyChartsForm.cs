/*
 * Shows three tabs of horizontal bar charts for one company. On Load the form asks the factory for
 * a provider for each chart type and awaits them in turn. Each result goes to a BarChartPanel,
 * whose Data setter sizes the scroll area and triggers a repaint. OnPaint then draws the series
 * and points of the ChartData by hand.
 */
using System.ComponentModel;
using RiskManagement.Application.Interfaces;
using RiskManagement.Application.Interfaces.Enums;
using RiskManagement.Application.Interfaces.Model;

namespace RiskManagement.DesktopUI.Dialogs.Tools.Company;

/// <summary>
/// Статистика организации в виде столбчатых диаграмм (рисуются без элемента Chart, которого нет в Mono).
/// </summary>
public class CompanyChartsForm : Form
{
    private readonly ICompanyChartDataProviderFactory _chartDataProviderFactory;
    private readonly Entities.Company.Company _company;

    public CompanyChartsForm(ICompanyChartDataProviderFactory chartDataProviderFactory, Entities.Company.Company company)
    {
        InitializeComponent();
        _chartDataProviderFactory = chartDataProviderFactory;
        _company = company;

        // The short name is preferred, with the full name as fallback. A null company leaves the
        // title suffix empty.
        Text = $"Статистика: {company?.ShortName ?? company?.Name}";
        // The providers are awaited one after another, so later tabs keep showing the loading text
        // until the earlier ones finish.
        Load += async (_, _) =>
        {
            totalDangersChart.Data = await _chartDataProviderFactory.Create(ChartDataType.TotalDangersCount).ProvideAsync(_company);
            departmentDangersChart.Data = await _chartDataProviderFactory.Create(ChartDataType.DepartmentDangersCount).ProvideAsync(_company);
            overallIndicatorsChart.Data = await _chartDataProviderFactory.Create(ChartDataType.OverallCompanyIndicators).ProvideAsync(_company);
        };
    }

    /// <summary>
    /// Горизонтальная столбчатая диаграмма: для каждой серии заголовок и строки «подпись — столбец — значение».
    /// </summary>
    private class BarChartPanel : Panel
    {
        private const int ROW_HEIGHT = 22;
        private const int MARGIN = 10;

        private static readonly Color[] Palette =
        {
            Color.SteelBlue, Color.IndianRed, Color.SeaGreen, Color.DarkOrange, Color.MediumPurple, Color.CadetBlue
        };

        private ChartData _data;

        public BarChartPanel()
        {
            DoubleBuffered = true;
            AutoScroll = true;
            BackColor = Color.White;
            ResizeRedraw = true;
        }

        public ChartData Data
        {
            get => _data;
            set
            {
                _data = value;

                // Each series takes its point rows plus one title row and one blank row, which
                // matches the rows OnPaint steps through. For example, series of 3 and 4 points
                // give 11 rows, so the minimum height is 11 × 22 + 2 × 10 = 262 px.
                var rows = _data?.Series?.Sum(o => (o.Points?.Count() ?? 0) + 2) ?? 0;
                AutoScrollMinSize = new Size(0, rows * ROW_HEIGHT + 2 * MARGIN);
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            var g = e.Graphics;
            // AutoScrollPosition is negative once the panel is scrolled. Shifting the origin by it
            // lets all the drawing below use content coordinates.
            g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);

            // Series with no points are skipped. A null Data means loading is not finished, while
            // non-null data with nothing to draw shows the no-data text.
            var series = _data?.Series?.Where(o => o.Points?.Any() == true).ToArray() ?? Array.Empty<ChartSeries>();
            if (series.Length == 0)
            {
                g.DrawString(_data == null ? "Загрузка..." : "Нет данных", Font, Brushes.Gray, MARGIN, MARGIN);
                return;
            }

            // For a client width of 860: width is 840, labelWidth is 336, barLeft is 351 and
            // barMaxWidth is 840 − 336 − 60 − 10 = 434. The floor of 10 keeps bars visible on a
            // narrow panel.
            var width = ClientSize.Width - 2 * MARGIN;
            var labelWidth = width * 2 / 5;
            const int valueWidth = 60;
            var barLeft = MARGIN + labelWidth + 5;
            var barMaxWidth = Math.Max(width - labelWidth - valueWidth - 10, 10);

            using var titleFont = new Font(Font, FontStyle.Bold);
            using var labelFormat = new StringFormat
            {
                Trimming = StringTrimming.EllipsisCharacter,
                FormatFlags = StringFormatFlags.NoWrap,
                LineAlignment = StringAlignment.Center
            };

            var y = MARGIN;
            var colorIndex = 0;
            foreach (var item in series)
            {
                g.DrawString(item.Name, titleFont, Brushes.Black, new RectangleF(MARGIN, y, width, ROW_HEIGHT), labelFormat);
                y += ROW_HEIGHT;

                // The scale is the series' own maximum, but at least 1. This means the division
                // never hits zero, and values all below 1 are not stretched to full width.
                var max = Math.Max(item.Points.Max(o => Convert.ToDouble(o.Value)), 1d);
                // Colors cycle per series, so the seventh series reuses the first color.
                using var barBrush = new SolidBrush(Palette[colorIndex++ % Palette.Length]);

                foreach (var point in item.Points)
                {
                    var value = Convert.ToDouble(point.Value);
                    // Negative values draw a zero-width bar. With max 8 and value 4, the bar is
                    // 434 × 4 / 8 = 217 px.
                    var barWidth = (int)Math.Round(barMaxWidth * Math.Max(value, 0) / max);

                    g.DrawString(point.Label, Font, Brushes.Black, new RectangleF(MARGIN, y, labelWidth, ROW_HEIGHT), labelFormat);
                    g.FillRectangle(barBrush, barLeft, y + 3, barWidth, ROW_HEIGHT - 6);
                    g.DrawString(value.ToString("0.##"), Font, Brushes.Black,
                        new RectangleF(barLeft + barWidth + 4, y, valueWidth, ROW_HEIGHT), labelFormat);
                    y += ROW_HEIGHT;
                }

                y += ROW_HEIGHT;
            }
        }
    }

    #region Disposal

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #endregion

    #region Designer

    private IContainer components;
    private TabControl charts;
    private TabPage totalDangersPage;
    private TabPage departmentDangersPage;
    private TabPage overallIndicatorsPage;
    private BarChartPanel totalDangersChart;
    private BarChartPanel departmentDangersChart;
    private BarChartPanel overallIndicatorsChart;

    private void InitializeComponent()
    {
        charts = new TabControl();
        totalDangersPage = new TabPage();
        departmentDangersPage = new TabPage();
        overallIndicatorsPage = new TabPage();
        totalDangersChart = new BarChartPanel();
        departmentDangersChart = new BarChartPanel();
        overallIndicatorsChart = new BarChartPanel();
        charts.SuspendLayout();
        SuspendLayout();
        // 
        // charts
        // 
        charts.Controls.Add(totalDangersPage);
        charts.Controls.Add(departmentDangersPage);
        charts.Controls.Add(overallIndicatorsPage);
        charts.Dock = DockStyle.Fill;
        charts.Name = "charts";
        charts.TabIndex = 0;
        // 
        // totalDangersPage
        // 
        totalDangersPage.Controls.Add(totalDangersChart);
        totalDangersPage.Name = "totalDangersPage";
        totalDangersPage.Text = "Опасности организации";
        // 
        // departmentDangersPage
        // 
        departmentDangersPage.Controls.Add(departmentDangersChart);
        departmentDangersPage.Name = "departmentDangersPage";
        departmentDangersPage.Text = "Опасности подразделений";
        // 
        // overallIndicatorsPage
        // 
        overallIndicatorsPage.Controls.Add(overallIndicatorsChart);
        overallIndicatorsPage.Name = "overallIndicatorsPage";
        overallIndicatorsPage.Text = "Общие показатели";
        // 
        // totalDangersChart
        // 
        totalDangersChart.Dock = DockStyle.Fill;
        totalDangersChart.Name = "totalDangersChart";
        // 
        // departmentDangersChart
        // 
        departmentDangersChart.Dock = DockStyle.Fill;
        departmentDangersChart.Name = "departmentDangersChart";
        // 
        // overallIndicatorsChart
        // 
        overallIndicatorsChart.Dock = DockStyle.Fill;
        overallIndicatorsChart.Name = "overallIndicatorsChart";
        // 
        // CompanyChartsForm
        // 
        AutoScaleDimensions = new SizeF(7F, 14F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(884, 561);
        Controls.Add(charts);
        MinimizeBox = false;
        Name = "CompanyChartsForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Статистика";
        charts.ResumeLayout(false);
        ResumeLayout(false);
    }

    #endregion
}
