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
    }
}
