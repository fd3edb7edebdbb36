using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace RennoDor.Tests
{
    public class Startup
    {
        public Startup() => Env.Init();

        [Fact]
        public void BehindCheck_ConnectsAndShowsQueue()
        {
            RennoDorForm form = Terminal.Start();
            Assert.Equal(2, Terminal.Queue(form).Items.Count);
            Assert.Contains(StandIns.Sent("recoveryPrint"), m => (string)m["data"]["machine_id"] == Env.MachineCode);
        }
    }
}
