/*
 * Wraps a generated XML-RPC proxy for the robot controller so that each remote call is also echoed
 * to the console. The constructor builds the proxy once, points it at an http URL and attaches a
 * Basic authorization header, and every later method reuses that proxy and header. Each public
 * method passes its arguments unchanged to the proxy method of the same name, writes the reply (or
 * chosen struct fields) to standard output and returns the reply as received. Nothing here catches
 * exceptions, so a transport or server fault leaves the method before anything is printed.
 */
using System;
using System.Text;
using CookComputing.XmlRpc;


namespace HorstCS
{
    /// <summary>
    /// Holds one proxy per instance, and its Url and Headers are set only in the constructor, so a
    /// different host or different credentials need a new Client.
    /// </summary>
    class Client
    {
        /// <summary>
        /// Assigned once in the constructor and shared by every method, none of which checks it for
        /// null.
        /// </summary>
        private IHorstFXProgram _client; // the horst fx rpc interface


        public Client(string url = "127.0.0.1:8080/xml-rpc", string user = "horstFX", string password = "<password>")
        {
            string fullPath = "http://" + url;

            // create the HorstFXProgram RPC interface Object
            _client = XmlRpcProxyGen.Create<IHorstFXProgram>();
            _client.Url = fullPath;

            // convert username and password into base64
            string credentials = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(user + ":" + password));


            // The header is added once and sent with every request. User and password are joined
            // by a colon, encoded as ISO-8859-1 bytes and then as Base64, so user "a" with
            // password "b" gives "a:b" and the value "Basic YTpi". The encoder turns characters
            // outside ISO-8859-1 into '?' before Base64.
            _client.Headers.Add("Authorization", "Basic " +credentials);

        }

        /// <summary>
        /// The printout reads the fixed keys q0 to q3, rx to rz and x to z, so it depends on the
        /// server's struct using exactly those names. The struct itself is returned as received, so
        /// callers can read other keys too.
        /// </summary>
        public XmlRpcStruct GetCurrentRobotPosition()
        {
            XmlRpcStruct currentPosition = _client.GetCurrentRobotPosition();
            
            //print result
            Console.WriteLine($"q0: {currentPosition["q0"]} q1: {currentPosition["q1"]} q2: {currentPosition["q2"]} q3: {currentPosition["q3"]}" +
                              $"\nrx: {currentPosition["rx"]} ry: {currentPosition["ry"]} rz: {currentPosition["rz"]}" +
                              $"\nx: {currentPosition["x"]} y: {currentPosition["y"]} z: {currentPosition["z"]}");

            return currentPosition;
        }
        
        /// <summary>
        /// Same pattern as the position read, with the fixed keys j1 to j6.
        /// </summary>
        public XmlRpcStruct GetCurrentRobotJoints()
        {
            XmlRpcStruct currentJoints = _client.GetCurrentRobotJoints();
            
            //print result
            Console.WriteLine($"j1: {currentJoints["j1"]} j2: {currentJoints["j2"]} j3: {currentJoints["j3"]} " +
                              $"j4: {currentJoints["j4"]} j5: {currentJoints["j5"]} j6: {currentJoints["j6"]}");

            return currentJoints;
        }

        /// <summary>
        /// Sends the pose and speed as eight positional doubles in the order given. A false reply
        /// is only printed and returned, so acting on it is left to the caller.
        /// </summary>
        public bool MoveJoint(double x, double y, double z, double q0, double q1, double q2, double q3, double speed)
        {
            bool result = _client.MoveJoint(x, y, z, q0, q1, q2, q3, speed);
            
            //print result 
            Console.WriteLine($"MoveJoint: {result}");
            
            return result;
        }
        
        /// <summary>
        /// Same argument order as MoveJoint, and only the remote method differs.
        /// </summary>
        public bool MoveLinear(double x, double y, double z, double q0, double q1, double q2, double q3, double speed)
        {   
            bool result = _client.MoveLinear(x, y, z, q0, q1, q2, q3, speed);
            
            //print result 
            Console.WriteLine($"MoveLinear: {result}");
            return result;
        }
        
        /// <summary>
        /// The array goes to the proxy as-is, so its elements must be types the XML-RPC serializer
        /// can encode.
        /// </summary>
        public bool MoveAdvanced(object[] moveArray)
        {   
            bool result = _client.MoveAdvanced(moveArray);
            Console.WriteLine($"MoveAdvanced: {result}");
            return result;
        }
        
        public int GetInput(string input)
        {
            int intValue = _client.GetInput(input);
            Console.WriteLine($"Input: {intValue}");
            return intValue;
        }
        
        public int GetOutput(string output_name)
        {   
            int intValue = _client.GetOutput(output_name);
            Console.WriteLine($"GetOutput: {intValue}");
            return intValue;
        }
        
        /// <summary>
        /// Prints only whether the server accepted the write, not the value written.
        /// </summary>
        public bool SetOutput(string output_name, int value)
        {
            bool result = _client.SetOutput(output_name, value);
            
            //print result 
            Console.WriteLine($"Output: {result}");
            return result;
        }

        public bool SetTool(string tool_name)
        {
            bool result = _client.SetTool(tool_name);
            Console.WriteLine($"SetTool: {result}");
            return result;
        }
        
        /// <summary>
        /// Pairs with GetNextPose, whose printout expects the stored pose under the keys x, y, z
        /// and q0 to q3.
        /// </summary>
        public bool NextPose(double x, double y, double z, double q0, double q1, double q2, double q3)
        {
            bool result = _client.NextPose(x, y, z, q0, q1, q2, q3);

            //print result
            Console.WriteLine($"NextPose: {result}");
            return result;
        }
        
        public XmlRpcStruct GetNextPose()
        {
            XmlRpcStruct nextPose = _client.GetNextPose();
            
            //print result
            Console.WriteLine($"x: {nextPose["x"]} y: {nextPose["y"]} z: {nextPose["z"]} q0: {nextPose["q0"]} " +
                              $"q1: {nextPose["q1"]} q2: {nextPose["q2"]} q3: {nextPose["q3"]}");

            return nextPose;
        }
        
        /// <summary>
        /// Pairs with GetNextJoints, which prints the keys j1 to j6. The six values are sent
        /// positionally, joint1 first.
        /// </summary>
        public bool NextJoints(double joint1, double joint2, double joint3, double joint4, double joint5, double joint6)
        {
            bool result = _client.NextJoints(joint1, joint2, joint3, joint4, joint5, joint6);
            
            //print result
            Console.WriteLine($"NextJoints: {result}");
            return result;
        }
        
        public XmlRpcStruct GetNextJoints()
        {
            XmlRpcStruct nextJoints = _client.GetNextJoints();
            
            //print result
            Console.WriteLine($"j1: {nextJoints["j1"]} j2: {nextJoints["j2"]} j3: {nextJoints["j3"]} " +
                              $"j4: {nextJoints["j4"]} j5: {nextJoints["j5"]} j6: {nextJoints["j6"]}");
            
            return nextJoints;
        }
        
        /// <summary>
        /// Each register setter and getter makes one round trip, and the index is sent as given
        /// with no range check here.
        /// </summary>
        public bool SetFloatRegister(int registerIndex, double value)
        {
            bool result = _client.SetFloatRegister(registerIndex, value);
            Console.WriteLine($"SetFloatRegister: {result}");
            return result;
        }

        public double GetFloatRegister(int registerIndex)
        {
            double doubleValue = _client.GetFloatRegister(registerIndex);
            Console.WriteLine($"GetFloatRegister: {doubleValue}");

            return doubleValue;
        }
        
        public bool SetIntRegister(int registerIndex, int value)
        {
            bool result = _client.SetIntRegister(registerIndex, value);
            Console.WriteLine($"SetIntRegister: {result}");
            return result;
        }

        public int GetIntRegister(int registerIndex)
        {
            int intValue = _client.GetIntRegister(registerIndex);
            Console.WriteLine($"GetIntRegister: {intValue}");

            return intValue;
        }
        
        public bool SetBoolRegister(int registerIndex, bool value)
        {
            bool result = _client.SetBoolRegister(registerIndex, value);

            //print result
            Console.WriteLine($"SetBoolRegister: {result}");

            return result;
        }

        public bool GetBoolRegister(int registerIndex)
        {
            bool boolValue = _client.GetBoolRegister(registerIndex);
            Console.WriteLine($"GetBoolRegister: {boolValue}");
            return boolValue;
        }
        
        /// <summary>
        /// The script string goes to the server unchanged in one call, and the bool printed and
        /// returned is the server's answer.
        /// </summary>
        public bool Execute(string script)
        {
            bool result = _client.Execute(script);

            //print result
            Console.WriteLine($"Execute: {result}");

            return result;
        }
        
        /// <summary>
        /// Pause, Proceed, Play and Abort each send a call with no arguments and return the
        /// server's bool. None of them checks IsRunning first, so the order of calls is up to the
        /// caller.
        /// </summary>
        public bool Pause()
        {
            bool result = _client.Pause();

            //print result
            Console.WriteLine($"Pause: {result}");

            return result;
        }
        
        public bool IsRunning()
        {
            bool result = _client.IsRunning();

            //print result
            Console.WriteLine($"IsRunning: {result}");

            return result;
        }
        
        public bool Abort()
        {
            bool result = _client.Abort();

            //print result
            Console.WriteLine($"Abort: {result}");

            return result;
        }
        
        public bool Proceed()
        {
            bool result = _client.Proceed();

            //print result
            Console.WriteLine($"Proceed: {result}");

            return result;
        }
        
        public bool Play()
        {
            bool result = _client.Play();

            //print result
            Console.WriteLine($"Play: {result}");

            return result;
        }

        public double GetGlobalSpeed()
        {
            double result = _client.GetGlobalSpeed();

            //print result
            Console.WriteLine($"GetGlobalSpeed: {result}");

            return result;
        }
        
        /// <summary>
        /// The speed is passed unchanged with no range check here, and GetGlobalSpeed returns
        /// whatever the server reports.
        /// </summary>
        public bool SetGlobalSpeed(double globalSpeed)
        {
            bool result = _client.SetGlobalSpeed(globalSpeed);

            //print result
            Console.WriteLine($"SetGlobalSpeed: {result}");

            return result;
        }
        
        /// <summary>
        /// Writes one line per string in the returned array. An empty array prints nothing, and a
        /// null array would throw when the loop starts.
        /// </summary>
        public string[] Status()
        {
            string[] result = _client.Status();

            //print result
            foreach (string safetyResult in result)
            {
                Console.WriteLine("SafetyStatus: " + safetyResult);
            }

            return result;
        }

        /// <summary>
        /// Each of the four Confirm methods sends one call with no arguments and returns the
        /// server's bool without retrying.
        /// </summary>
        public bool ConfirmEmergencyStop()
        {
            bool result = _client.ConfirmEmergencyStop();

            //print result
            Console.WriteLine($"ConfirmEmergencyStop: {result}");

            return result;
        }

        public bool ConfirmExternalEmergencyStop()
        {
            bool result = _client.ConfirmExternalEmergencyStop();
            
            //print result
            Console.WriteLine($"ConfirmExternalEmergencyStop: {result}");

            return result;
        }

        public bool ConfirmInternalError()
        {
            bool result = _client.ConfirmInternalError();
            
            //print result
            Console.WriteLine($"ConfirmInternalError: {result}");

            return result;
        }

        public bool ConfirmChangeOperatingMode()
        {
            bool result = _client.ConfirmChangeOperatingMode();
            
            //print result
            Console.WriteLine($"ConfirmChangeOperatingMode: {result}");

            return result;
        }

        /// <summary>
        /// Returns the version string as received, after printing it.
        /// </summary>
        public string Version()
        {
            string version = _client.Version();

            //print result
            Console.WriteLine("Version: " + version);

            return version;
        }
    }
}
