/*
 * Drives the oscilloscope window end to end through the App harness and checks the simulated drive
 * registers, the ZedGraph curves, the cursor and App.Errors. The constructor starts the app, loads
 * the RS400 product and resets the drive for each test. The sampling tests call OpenScope first.
 * Buffer and Points turn drive memory and plotted curves into double arrays that can be compared
 * element by element.
 */
using BriveTor.Code;
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZedGraph;

namespace BriveTor.Tests
{
    public class ScopeTests
    {
        ScopeHandle scope;

        public ScopeTests()
        {
            App.Start();
            // Read only after App.Start, from the static ScopeHandle.scopeform.
            scope = ScopeHandle.scopeform;
            App.LoadProduct("RS", "RS400");
            App.Drive.Reset();
        }

        //打开示波器 (按钮)，等参数表刷新
        void OpenScope()
        {
            App.ConnectRtu();
            App.Ui(() => App.Main.Scopebt.PerformClick());
            // Passes only once row 0, column 2 of the grid shows the same text as drive register
            // 125, so a stale grid keeps the wait going until the 20000 limit.
            App.WaitFor(() => scope.Visible && Convert.ToString(scope.dataGridView1.Rows[0].Cells[2].Value) == App.Drive[125].ToString(), 20000);
        }

        double[] Points(int curve, Func<PointPair, double> xy)
        {
            // Only the list fetch runs inside App.Ui; indexing it happens afterwards on the test
            // thread.
            IPointList points = App.Ui(() => scope.ScopeZgp.GraphPane.CurveList[curve].Points);
            return Enumerable.Range(0, points.Count).Select(i => xy(points[i])).ToArray();
        }

        double[] Buffer(int start)
        {
            // Reads 300 registers in three 100-register reads. The short cast makes 65535 plot as
            // -1, matching signed curve values.
            return App.Drive.Read(start, 100).Concat(App.Drive.Read(start + 100, 100)).Concat(App.Drive.Read(start + 200, 100)).Select(v => (double)(short)v).ToArray();
        }

        [Fact]
        public void CurrentStepPlotsTheDriveBuffer()
        {
            OpenScope();
            Assert.Equal("Cmbx_0", App.Ui(() => scope.comboBox1.Name));
            App.Ui(() => scope.CurrentStepToolStripMenuItem.PerformClick());
            Assert.Equal(0, App.Drive[900]);
            Assert.Equal(2, App.Ui(() => scope.ScopeZgp.GraphPane.CurveList.Count));
            Assert.Equal(Buffer(1000), Points(0, p => p.Y));
            Assert.Equal(Buffer(1300), Points(1, p => p.Y));
            // Each curve has 300 points spaced 0.0625 apart, so the last X is 0.0625 * 299 =
            // 18.6875.
            Assert.Equal(0.0625 * 299, Points(0, p => p.X).Last());
            Assert.Equal(Cursors.Hand, App.Ui(() => scope.Cursor));
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void SingleSamplingPlotsChosenSources()
        {
            OpenScope();
            App.Ui(() => scope.comboBox1.SelectedIndex = 2);
            // Setting SelectedIndex in code does not raise SelectionChangeCommitted, so the test
            // raises it to make the handler write register 120.
            App.Raise(scope.comboBox1, "OnSelectionChangeCommitted", EventArgs.Empty);
            Assert.Equal(2, App.Drive[120]);
            App.Ui(() => scope.numericUpDown2.Value = 4);
            Assert.Equal(4, App.Drive[122]);
            App.Ui(() => scope.SingleSamToolStripMenuItem.PerformClick());
            Assert.Equal(2, App.Drive[901]);
            Assert.Equal("转矩电流", App.Ui(() => scope.ScopeZgp.GraphPane.CurveList[0].Label.Text));
            Assert.Equal("速度反馈", App.Ui(() => scope.ScopeZgp.GraphPane.CurveList[1].Label.Text));
            Assert.Equal(Buffer(1000), Points(0, p => p.Y));
            // numericUpDown2 at 4 widens the spacing fourfold: 0.0625 * 4 * 299 = 74.75.
            Assert.Equal(0.0625 * 4 * 299, Points(1, p => p.X).Last());
            Assert.False(ScopePaint.Sampleflag);
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void ContinuousSamplingRunsUntilStopped()
        {
            OpenScope();
            App.Ui(() => scope.numericUpDown1.Value = 10);
            // Each logged line containing this transmitted frame counts as one sampling run.
            Func<int> runs = () => App.Log.Split('\n').Count(l => l.Contains("Tx:01 06 03 85 00 01 "));
            int before = runs();
            App.Ui(() => scope.CircleSamToolStripMenuItem.PerformClick());
            App.WaitFor(() => runs() >= before + 2, 20000);
            App.Ui(() => scope.StopSamToolStripMenuItem.PerformClick());
            App.WaitFor(() => scope.Cursor == Cursors.Default, 20000);
            // Sleep, snapshot, sleep again: an unchanged count shows no frames are sent after
            // stopping.
            System.Threading.Thread.Sleep(500);
            int stopped = runs();
            System.Threading.Thread.Sleep(500);
            Assert.Equal(stopped, runs());
            Assert.Equal(2, App.Ui(() => scope.ScopeZgp.GraphPane.CurveList.Count));
            Assert.Empty(App.Errors);
        }

        [Fact]
        public void ClosedPortDrawsNothing()
        {
            App.Disconnect();
            App.Ui(() => App.Main.ScopeToolStripMenuItem.PerformClick());
            // Clearing first means any curve found afterwards could only come from the click.
            App.Ui(() => scope.ScopeZgp.GraphPane.CurveList.Clear());
            App.Ui(() => scope.CurrentStepToolStripMenuItem.PerformClick());
            Assert.Empty(App.Ui(() => scope.ScopeZgp.GraphPane.CurveList));
            Assert.Equal(Cursors.Hand, App.Ui(() => scope.Cursor));
            Assert.Empty(App.Errors);
        }
    }
}
