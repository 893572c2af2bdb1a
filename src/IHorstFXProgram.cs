/*
 * Declares the remote methods that XmlRpcProxyGen turns into a proxy class. Each method's
 * attribute gives the dotted name sent in the request, while the C# name matters only to callers.
 * The calls fall under name prefixes for robot control and I/O, variables and registers, program
 * control, safety confirmations and the system version. Parameters are sent by position, so their
 * order, not their names, decides what the server receives.
 */
using CookComputing.XmlRpc;

namespace HorstCS
{
    /// <summary>
    /// Inheriting IXmlRpcProxy gives the generated proxy the Url and Headers members that Client
    /// sets before any call.
    /// </summary>
    public interface IHorstFXProgram : IXmlRpcProxy
    {
        /// <summary>
        /// An XML-RPC struct reply is mapped to XmlRpcStruct, so callers read its members by string
        /// key.
        /// </summary>
        [XmlRpcMethod("HorstFX.Robotcontrol.getCurrentRobotPosition")]
        XmlRpcStruct GetCurrentRobotPosition();
        
        [XmlRpcMethod("HorstFX.Robotcontrol.getCurrentRobotJoints")]
        XmlRpcStruct GetCurrentRobotJoints();
        
        [XmlRpcMethod("HorstFX.Robotcontrol.moveJoint")]
        bool MoveJoint(double x, double y, double z, double q0, double q1, double q2, double q3, double speed);
        
        [XmlRpcMethod("HorstFX.Robotcontrol.moveLinear")]
        bool MoveLinear(double x, double y, double z, double q0, double q1, double q2, double q3, double speed);
        
        /// <summary>
        /// An object array is sent as an XML-RPC array, and its element types are fixed at run time
        /// by whatever the caller puts in.
        /// </summary>
        [XmlRpcMethod("HorstFX.Robotcontrol.moveAdvanced")]
        bool MoveAdvanced(object[] moveArray);

        [XmlRpcMethod("HorstFX.Robotcontrol.getInput")]
        int GetInput(string input);
        
        [XmlRpcMethod("HorstFX.Robotcontrol.getOutput")]
        int GetOutput(string output_name);
        
        [XmlRpcMethod("HorstFX.Robotcontrol.setOutput")]
        bool SetOutput(string output_name, int value);
        
        [XmlRpcMethod("HorstFX.Robotcontrol.setTool")]
        bool SetTool(string tool_name);
        
        /// <summary>
        /// Changing the string in an attribute changes which server method is called, while
        /// renaming the C# method affects only callers.
        /// </summary>
        [XmlRpcMethod("HorstFX.Variable.nextPose")]
        bool NextPose(double x, double y, double z, double q0, double q1, double q2, double q3);
        
        [XmlRpcMethod("HorstFX.Variable.getNextPose")]
        XmlRpcStruct GetNextPose();
        
        [XmlRpcMethod("HorstFX.Variable.nextJoints")]
        bool NextJoints(double joint1, double joint2, double joint3, double joint4, double joint5, double joint6);

        [XmlRpcMethod("HorstFX.Variable.getNextJoints")]
        XmlRpcStruct GetNextJoints();

        [XmlRpcMethod("HorstFX.Variable.setFloatRegister")]
        bool SetFloatRegister(int registerIndex, double value);
        
        [XmlRpcMethod("HorstFX.Variable.getFloatRegister")]
        double GetFloatRegister(int registerIndex);
        
        [XmlRpcMethod("HorstFX.Variable.setIntRegister")]
        bool SetIntRegister(int registerIndex, int value);
        
        [XmlRpcMethod("HorstFX.Variable.getIntRegister")]
        int GetIntRegister(int registerIndex);
        
        [XmlRpcMethod("HorstFX.Variable.setBoolRegister")]
        bool SetBoolRegister(int registerIndex, bool value);
        
        [XmlRpcMethod("HorstFX.Variable.getBoolRegister")]
        bool GetBoolRegister(int registerIndex);
        
        [XmlRpcMethod("HorstFX.Program.execute")]
        bool Execute(string script);
        
        [XmlRpcMethod("HorstFX.Program.pause")]
        bool Pause();

        [XmlRpcMethod("HorstFX.Program.isRunning")]
        bool IsRunning();
        
        [XmlRpcMethod("HorstFX.Program.abort")]
        bool Abort();
        
        [XmlRpcMethod("HorstFX.Program.proceed")]
        bool Proceed();
        
        [XmlRpcMethod("HorstFX.Program.play")]
        bool Play();
        
        [XmlRpcMethod("HorstFX.Program.getGlobalSpeed")]
        double GetGlobalSpeed();
        
        [XmlRpcMethod("HorstFX.Program.setGlobalSpeed")]
        bool SetGlobalSpeed(double globalSpeed);
        
        /// <summary>
        /// An XML-RPC array of strings is mapped to string[], and Client prints each element.
        /// </summary>
        [XmlRpcMethod("HorstFX.Safety.status")]
        string[] Status();
        
        [XmlRpcMethod("HorstFX.Safety.confirmEmergencyStop")]
        bool ConfirmEmergencyStop();
        
        [XmlRpcMethod("HorstFX.Safety.confirmExternalEmergencyStop")]
        bool ConfirmExternalEmergencyStop();
        
        [XmlRpcMethod("HorstFX.Safety.confirmInternalError")]
        bool ConfirmInternalError();

        [XmlRpcMethod("HorstFX.Safety.confirmChangeOperatingMode")]
        bool ConfirmChangeOperatingMode();
        
        [XmlRpcMethod("HorstFX.System.version")]
        string Version();
    }
}
