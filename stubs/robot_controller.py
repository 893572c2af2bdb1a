"""Stand-in for the robot controller, a device these machines lack: serves every call of
src/IHorstFXProgram.cs over XML-RPC on 127.0.0.1, keeping the controller's state in memory."""
import argparse, base64, math
from xmlrpc.server import SimpleXMLRPCRequestHandler, SimpleXMLRPCServer

POSE = ('x', 'y', 'z', 'q0', 'q1', 'q2', 'q3')
JOINTS = ('j1', 'j2', 'j3', 'j4', 'j5', 'j6')
CONFIRMS = {'confirmEmergencyStop': 'EMERGENCY_STOP', 'confirmExternalEmergencyStop': 'EXTERNAL_EMERGENCY_STOP',
            'confirmInternalError': 'INTERNAL_ERROR', 'confirmChangeOperatingMode': 'CHANGE_OPERATING_MODE'}

parser = argparse.ArgumentParser()
parser.add_argument('--port', type=int, default=8080)
parser.add_argument('--user', default='horstFX')
parser.add_argument('--password', default='<password>')
parser.add_argument('--joints', default='0,0,0,0,0,0')
parser.add_argument('--input', nargs='*', default=[], metavar='NAME=VALUE')
parser.add_argument('--status', default='')
args = parser.parse_args()

state = {
    'pose': dict(zip(POSE, (0.0, 0.0, 0.0, 1.0, 0.0, 0.0, 0.0))),
    'joints': dict(zip(JOINTS, map(float, args.joints.split(',')))),
    'inputs': {f'INPUT_{i}': 0 for i in range(1, 9)},
    'outputs': {f'OUTPUT_{i}': 0 for i in range(1, 9)},
    'tool': None,
    'nextPose': dict.fromkeys(POSE, 0.0),
    'nextJoints': dict.fromkeys(JOINTS, 0.0),
    'registers': {'Float': {}, 'Int': {}, 'Bool': {}},
    'script': '',
    'program': 'stopped',
    'speed': 1.0,
    'status': [condition for condition in args.status.split(',') if condition],
}
for pair in args.input:
    name, value = pair.split('=')
    state['inputs'][name] = int(value)
methods = {}


def rpc(name):
    def register(function):
        methods['HorstFX.' + name] = function
        return function
    return register


@rpc('Robotcontrol.getCurrentRobotPosition')
def get_current_robot_position():
    p = state['pose']
    q0, q1, q2, q3 = p['q0'], p['q1'], p['q2'], p['q3']
    rx = math.atan2(2 * (q0 * q1 + q2 * q3), 1 - 2 * (q1 * q1 + q2 * q2))
    ry = math.asin(max(-1.0, min(1.0, 2 * (q0 * q2 - q3 * q1))))
    rz = math.atan2(2 * (q0 * q3 + q1 * q2), 1 - 2 * (q2 * q2 + q3 * q3))
    return dict(p, rx=math.degrees(rx), ry=math.degrees(ry), rz=math.degrees(rz))


@rpc('Robotcontrol.getCurrentRobotJoints')
def get_current_robot_joints():
    return state['joints']


@rpc('Robotcontrol.moveJoint')
@rpc('Robotcontrol.moveLinear')
def move(x, y, z, q0, q1, q2, q3, speed):
    return move_advanced([dict(zip(POSE, (x, y, z, q0, q1, q2, q3)))])


@rpc('Robotcontrol.moveAdvanced')
def move_advanced(move_array):
    if not move_array or any(set(POSE) - set(target) for target in move_array):
        return False
    for target in move_array:
        state['pose'] = {key: float(target[key]) for key in POSE}
    return True


@rpc('Robotcontrol.getInput')
def get_input(name):
    return state['inputs'][name]


@rpc('Robotcontrol.getOutput')
def get_output(name):
    return state['outputs'][name]


@rpc('Robotcontrol.setOutput')
def set_output(name, value):
    get_output(name)
    state['outputs'][name] = value
    return True


@rpc('Robotcontrol.setTool')
def set_tool(name):
    state['tool'] = name
    return True


@rpc('Variable.nextPose')
def next_pose(*pose):
    state['nextPose'] = dict(zip(POSE, pose))
    return True


@rpc('Variable.nextJoints')
def next_joints(*joints):
    state['nextJoints'] = dict(zip(JOINTS, joints))
    return True


rpc('Variable.getNextPose')(lambda: state['nextPose'])
rpc('Variable.getNextJoints')(lambda: state['nextJoints'])


def register_methods(kind, default):
    registers = state['registers'][kind]

    @rpc(f'Variable.set{kind}Register')
    def set_register(index, value):
        registers[index] = value
        return True

    rpc(f'Variable.get{kind}Register')(lambda index: registers.get(index, default))


for kind, default in (('Float', 0.0), ('Int', 0), ('Bool', False)):
    register_methods(kind, default)


def change_program(before, after):
    if state['program'] not in before:
        return False
    state['program'] = after
    return True


@rpc('Program.execute')
def execute(script):
    if not script:
        return False
    state.update(script=script, program='running')
    return True


@rpc('Program.setGlobalSpeed')
def set_global_speed(speed):
    state['speed'] = speed
    return True


rpc('Program.isRunning')(lambda: state['program'] != 'stopped')
rpc('Program.pause')(lambda: change_program(('running',), 'paused'))
rpc('Program.proceed')(lambda: change_program(('paused',), 'running'))
rpc('Program.play')(lambda: bool(state['script']) and change_program(('stopped',), 'running'))
rpc('Program.abort')(lambda: change_program(('running', 'paused'), 'stopped'))
rpc('Program.getGlobalSpeed')(lambda: state['speed'])
rpc('Safety.status')(lambda: state['status'])
rpc('System.version')(lambda: 'robot controller stand-in 1.0')


def confirm(condition):
    if condition not in state['status']:
        return False
    state['status'].remove(condition)
    return True


for method, condition in CONFIRMS.items():
    rpc('Safety.' + method)(lambda condition=condition: confirm(condition))


class Handler(SimpleXMLRPCRequestHandler):
    rpc_paths = ('/xml-rpc',)
    token = 'Basic ' + base64.b64encode(f'{args.user}:{args.password}'.encode('latin-1')).decode()

    def do_POST(self):
        if self.headers.get('Authorization') == self.token:
            return super().do_POST()
        self.rfile.read(int(self.headers['Content-Length']))
        self.send_error(401)

    def end_headers(self):
        # one call a connection: the client must not send a second one on it
        self.send_header('Connection', 'close')
        super().end_headers()

    def log_message(self, format, *arguments):
        pass


class Server(SimpleXMLRPCServer):
    def _dispatch(self, method, params):
        try:
            answer = methods[method](*params)
        except Exception as error:
            print(method, params, '-> fault', repr(error), flush=True)
            raise
        print(method, params, '->', answer, flush=True)
        return answer


server = Server(('127.0.0.1', args.port), Handler, logRequests=False)
print('listening on port', server.server_address[1], flush=True)
server.serve_forever()
