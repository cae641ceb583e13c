using FendaTec.Core.Container;
using Xunit;

namespace FendaTec.Tests
{
    public class PipelineTests
    {
        [Fact]
        public void PageCallReachesServiceAndAnswers()
        {
            Bizlogic.AppContext.Instance.Environment = "pro";
            Assert.Equal("[second] asyncCallBack('{\"key\":\"GetEnv\",\"taskid\":\"env1\",\"result\":{\"success\":\"1\",\"data\":{\"Key\":\"pro\"},\"errorCode\":\"9527\",\"errorMsg\":\"success\"}}');",
                PageCalls.Dynamic("GetEnv", "env1"));
        }

        [Fact]
        public void UnknownKeyIsAnsweredWithFailure()
        {
            var answer = PageCalls.Dynamic("NoSuchService", "unknown1");
            Assert.Contains("\"success\":\"0\"", answer);
            Assert.Contains("NoSuchService 服务未找到", answer);
        }

        [Fact]
        public void ServiceErrorIsAnsweredWithItsMessage()
        {
            var answer = PageCalls.Main("deviceLoginWay", "error1");
            Assert.StartsWith("[main] asyncCallBack(", answer);
            Assert.Contains("\"success\":\"0\"", answer);
            Assert.Contains("null reference", answer);
        }

        [Fact]
        public void OnlineOnlyServiceIsRefusedOffline()
        {
            Common.RuntimeContext.Instance.NetworkStatus = "0";
            try
            {
                Assert.Contains("网络不可用", PageCalls.Main("getshoplist", "offline1", "{}"));
            }
            finally
            {
                Common.RuntimeContext.Instance.NetworkStatus = "1";
            }
        }

        [Fact]
        public void SyncCallReturnsTheAnswer()
        {
            Bizlogic.AppContext.Instance.Environment = "pro";
            var answer = Core.RootFac.Root.GetService<Actions.IAction>().SyncExecuter(PageCalls.Request("GetEnv", "sync1"));
            Assert.Equal("{\"key\":\"GetEnv\",\"taskid\":\"sync1\",\"result\":{\"success\":\"1\",\"data\":{\"Key\":\"pro\"},\"errorCode\":\"9527\",\"errorMsg\":\"success\"}}", answer);
        }

        [Fact]
        public void StoredLoginWayIsAnswered()
        {
            _ = Stores.User; // the stores of this run hold the setting
            Assert.Contains("\"success\":\"1\"", PageCalls.Main("deviceLoginWay", "way1", "{\"key\":\"loginway\",\"value\":\"scan\"}"));
            Assert.Contains("\"data\":{\"content\":\"scan\"}", PageCalls.Main("getDeviceLoginWay", "way2", "{\"key\":\"loginway\"}"));
        }
    }
}
