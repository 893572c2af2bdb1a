using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using CookComputing.XmlRpc;
using Xunit;

// Program writes to the one Console, so the tests take turns
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HorstCS.Tests
{
    // starts the stand-in robot controller of stubs/ on a free port, and ends it afterwards
    class RobotController : IDisposable
    {
        /// <summary>
        /// The test owns this process, and Dispose ends it, so every RobotController must sit in a
        /// using.
        /// </summary>
        private readonly Process _process;
        public readonly string Url;
        public readonly Client Client;

        /// <summary>
        /// Options are appended verbatim after "--port 0", which asks the script to listen on a
        /// free port that it then reports.
        /// </summary>
        public RobotController(string options = "")
        {
            string script = Path.Combine(AppContext.BaseDirectory, "robot_controller.py");
            ProcessStartInfo start = new ProcessStartInfo("python3", $"\"{script}\" --port 0 {options}");
            start.RedirectStandardOutput = true;
            _process = Process.Start(start);

            // first line: listening on port PORT
            string[] firstLine = _process.StandardOutput.ReadLine().Split(' ');
            Url = "127.0.0.1:" + firstLine[firstLine.Length - 1] + "/xml-rpc";
            // The shared client logs in as horstFX; WrongPasswordIsRefused builds its own client
            // with another password.
            Client = new Client(Url, "horstFX", "<password>");
        }

        public void Dispose()
        {
            // WaitForExit after Kill makes sure the controller has exited before the next test
            // starts another.
            _process.Kill();
            _process.WaitForExit();
            _process.Dispose();
        }
    }

    public class ClientTests
    {
        /// <summary>
        /// The values are stored as boxed doubles, and AssertPose relies on that, because its
        /// (double) unboxing cast would throw on a boxed int.
        /// </summary>
        private static XmlRpcStruct Pose(double x, double y, double z, double q0, double q1, double q2, double q3)
        {
            XmlRpcStruct pose = new XmlRpcStruct();
            pose["x"] = x; pose["y"] = y; pose["z"] = z;
            pose["q0"] = q0; pose["q1"] = q1; pose["q2"] = q2; pose["q3"] = q3;
            return pose;
        }

        private static void AssertPose(XmlRpcStruct expected, XmlRpcStruct actual)
        {
            foreach (string key in new[] { "x", "y", "z", "q0", "q1", "q2", "q3" })
            {
                // The comparison rounds to 9 decimal places, because values such as Math.Sqrt(0.5)
                // travel as XML text and back.
                Assert.Equal((double)expected[key], (double)actual[key], 9);
            }
        }

        [Fact]
        public void StartPrintsWhatTheControllerAnswered()
        {
            using RobotController robot = new RobotController("--input INPUT_1=1 --status EMERGENCY_STOP");
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            // Console is process-wide, so the old writer is restored in finally even when the
            // entry point throws.
            Console.SetOut(output);
            try
            {
                // The inner string[] is Main's single argument; an exception from Main arrives
                // wrapped in TargetInvocationException.
                typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { new[] { robot.Url } });
            }
            finally
            {
                Console.SetOut(console);
            }

            // Trailing newlines are trimmed so that the split yields exactly one element per
            // printed line, in the order Program prints them.
            Assert.Equal(new[] { "Version: robot controller stand-in 1.0", "SafetyStatus: EMERGENCY_STOP", "Input: 1",
                "Output: True", "GetGlobalSpeed: 1" }, output.ToString().TrimEnd().Split(Environment.NewLine));
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            using RobotController robot = new RobotController();
            Client client = new Client(robot.Url, "horstFX", "wrong");

            // The 401 reply surfaces through EnsureSuccessStatusCode in the proxy, which sets
            // StatusCode on the exception.
            HttpRequestException error = Assert.Throws<HttpRequestException>(() => client.Version());
            Assert.Equal(HttpStatusCode.Unauthorized, error.StatusCode);
        }

        [Fact]
        public void RobotMovesAndReportsItsState()
        {
            using RobotController robot = new RobotController("--joints 10,20,30,40,50,60.5");
            // With half = Math.Sqrt(0.5), (half, half, 0, 0) is a unit quaternion: half² + half² =
            // 1.
            double half = Math.Sqrt(0.5);

            Assert.True(robot.Client.MoveJoint(1, 2, 3, half, half, 0, 0, 0.5));
            AssertPose(Pose(1, 2, 3, half, half, 0, 0), robot.Client.GetCurrentRobotPosition());

            Assert.True(robot.Client.MoveLinear(4, 5, 6, 1, 0, 0, 0, 0.5));
            AssertPose(Pose(4, 5, 6, 1, 0, 0, 0), robot.Client.GetCurrentRobotPosition());

            Assert.True(robot.Client.MoveAdvanced(new object[] { Pose(7, 8, 9, 1, 0, 0, 0), Pose(-1, -2, -3, 0, 0, 0, 1) }));
            AssertPose(Pose(-1, -2, -3, 0, 0, 0, 1), robot.Client.GetCurrentRobotPosition());
            // An empty move list is refused and leaves the pose from the previous move unchanged.
            Assert.False(robot.Client.MoveAdvanced(new object[0]));
            AssertPose(Pose(-1, -2, -3, 0, 0, 0, 1), robot.Client.GetCurrentRobotPosition());

            XmlRpcStruct joints = robot.Client.GetCurrentRobotJoints();
            // Both sides are object[], so the expected values must be written as 10.0 and so on; a
            // boxed int never equals a boxed double.
            Assert.Equal(new object[] { 10.0, 20.0, 30.0, 40.0, 50.0, 60.5 },
                new[] { joints["j1"], joints["j2"], joints["j3"], joints["j4"], joints["j5"], joints["j6"] });
        }

        [Fact]
        public void InputsOutputsAndTool()
        {
            using RobotController robot = new RobotController("--input INPUT_3=1");

            Assert.Equal(1, robot.Client.GetInput("INPUT_3"));
            // An input not given with --input reads as 0.
            Assert.Equal(0, robot.Client.GetInput("INPUT_1"));
            Assert.True(robot.Client.SetOutput("OUTPUT_2", 1));
            Assert.Equal(1, robot.Client.GetOutput("OUTPUT_2"));
            // The unknown output comes back as an XML-RPC fault; Assert.Throws wants the exact
            // type Exception, which is what the stub proxy throws.
            Exception error = Assert.Throws<Exception>(() => robot.Client.SetOutput("OUTPUT_9", 1));
            Assert.Contains("OUTPUT_9", error.Message);
            // The angle brackets and ampersand check that the name survives XML escaping on the
            // way out.
            Assert.True(robot.Client.SetTool("gripper <A&B>"));
        }

        [Fact]
        public void VariablesAndRegistersGiveBackWhatWasSet()
        {
            using RobotController robot = new RobotController();

            Assert.True(robot.Client.NextPose(0.1, 1e-5, -3, 1, 0, 0, 0));
            AssertPose(Pose(0.1, 1e-5, -3, 1, 0, 0, 0), robot.Client.GetNextPose());
            Assert.True(robot.Client.NextJoints(1, 2, 3, 4, 5, 6));
            XmlRpcStruct joints = robot.Client.GetNextJoints();
            Assert.Equal(new object[] { 1.0, 2.0, 3.0, 4.0, 5.0, 6.0 },
                new[] { joints["j1"], joints["j2"], joints["j3"], joints["j4"], joints["j5"], joints["j6"] });

            // A register that was never set reads as 0.0.
            Assert.Equal(0.0, robot.Client.GetFloatRegister(3));
            Assert.True(robot.Client.SetFloatRegister(3, 2.5));
            Assert.Equal(2.5, robot.Client.GetFloatRegister(3));
            Assert.True(robot.Client.SetIntRegister(4, -7));
            Assert.Equal(-7, robot.Client.GetIntRegister(4));
            Assert.False(robot.Client.GetBoolRegister(5));
            Assert.True(robot.Client.SetBoolRegister(5, true));
            Assert.True(robot.Client.GetBoolRegister(5));
        }

        [Fact]
        public void ProgramControlAndSpeed()
        {
            using RobotController robot = new RobotController();

            // Pause answers false while nothing runs.
            Assert.False(robot.Client.Pause());
            Assert.True(robot.Client.Execute("move(p1)"));
            Assert.True(robot.Client.IsRunning());
            Assert.True(robot.Client.Pause());
            Assert.True(robot.Client.IsRunning());
            // While paused, Play is refused and Proceed resumes; Abort stops the program, and a
            // second Abort is refused.
            Assert.False(robot.Client.Play());
            Assert.True(robot.Client.Proceed());
            Assert.True(robot.Client.Abort());
            Assert.False(robot.Client.IsRunning());
            Assert.False(robot.Client.Abort());
            Assert.True(robot.Client.Play());
            Assert.True(robot.Client.IsRunning());

            Assert.Equal(1.0, robot.Client.GetGlobalSpeed());
            Assert.True(robot.Client.SetGlobalSpeed(0.25));
            Assert.Equal(0.25, robot.Client.GetGlobalSpeed());
        }

        [Fact]
        public void SafetyConditionsAreConfirmedOnce()
        {
            using RobotController robot = new RobotController(
                "--status EMERGENCY_STOP,EXTERNAL_EMERGENCY_STOP,INTERNAL_ERROR,CHANGE_OPERATING_MODE");

            // Status lists the conditions in the order they were given to --status; the proxy
            // turns the XML-RPC array into string[].
            Assert.Equal(new[] { "EMERGENCY_STOP", "EXTERNAL_EMERGENCY_STOP", "INTERNAL_ERROR", "CHANGE_OPERATING_MODE" },
                robot.Client.Status());
            // Confirming a condition removes it from Status. Confirming it again once it is
            // cleared answers false, as the last four asserts show.
            Assert.True(robot.Client.ConfirmEmergencyStop());
            Assert.Equal(new[] { "EXTERNAL_EMERGENCY_STOP", "INTERNAL_ERROR", "CHANGE_OPERATING_MODE" }, robot.Client.Status());
            Assert.True(robot.Client.ConfirmExternalEmergencyStop());
            Assert.True(robot.Client.ConfirmInternalError());
            Assert.True(robot.Client.ConfirmChangeOperatingMode());
            Assert.Empty(robot.Client.Status());
            Assert.False(robot.Client.ConfirmEmergencyStop());
            Assert.False(robot.Client.ConfirmExternalEmergencyStop());
            Assert.False(robot.Client.ConfirmInternalError());
            Assert.False(robot.Client.ConfirmChangeOperatingMode());
        }

        [Fact]
        public void VersionIsTheControllers()
        {
            using RobotController robot = new RobotController();

            Assert.Equal("robot controller stand-in 1.0", robot.Client.Version());
        }
    }
}
