#!/usr/bin/env python3
"""Stand-in for the servo drive: a Modbus slave with 5120 holding registers (addresses 0-5119),
serving Modbus TCP on 127.0.0.1 and Modbus RTU on a pseudo-terminal linked at a given path.

Usage: python3 stubs/drive.py --xml <product xml> --tcp <port> --pty <link path> [--slave 1]

Register defaults come from the product file's RegisterSummary (ModbusAddr, Default, Remark;
UInt32/int32 fill two registers, low word first), the save/reset registers from
SpecialFunRegister, the scope registers from ScopeConfiguration. Functions 3, 6 and 16; anything
else gets an exception reply. Stops on SIGTERM/SIGINT (removing the link).
"""
import argparse, math, os, re, select, signal, socket, struct, sys, threading, tty
import xml.etree.ElementTree as ET

N = 5120
regs = [0] * N
defaults = [0] * N
lock = threading.Lock()
save_addr = reset_addr = -1
scope = None  # dict with start, count, int32, step, sample, rate, src (two addresses or None)


def load_product(path):
    global save_addr, reset_addr, scope
    data = open(path, 'rb').read()
    try:
        root = ET.fromstring(data)
    except ValueError:  # e.g. encoding="gb2312", which expat cannot decode itself
        enc = re.search(rb'encoding=["\']([^"\']+)', data).group(1).decode()
        root = ET.fromstring(re.sub(r'^\s*<\?xml[^>]*\?>', '', data.decode(enc)))
    for summary in root.iter('RegisterSummary'):
        for el in summary:
            try:
                addr, val = int(el.get('ModbusAddr')), int(el.get('Default').strip())
            except (TypeError, ValueError):
                continue
            words = [val & 0xFFFF]
            if el.get('Remark') in ('UInt32', 'int32'):
                words.append((val >> 16) & 0xFFFF)
            for i, w in enumerate(words, addr):
                if 0 <= i < N:
                    defaults[i] = w
    for el in root.iter('SpecialFunRegister'):
        save_addr, reset_addr = int(el.get('SaveModbusAddr', -1)), int(el.get('ReSetModbusAddr', -1))
        break
    for el in root.iter('ScopeConfiguration'):
        src = {c.get('comboxID'): int(c.get('ModbusAddr')) for c in el
               if c.get('comboxID') in ('0', '1') and c.get('ModbusAddr') is not None}
        scope = dict(start=int(el.get('StartModbusAddr')), count=int(el.get('sampleCount')),
                     int32=el.get('sampleDataType') == 'int32',
                     step=int(el.get('CurrentStepModbusAddr')), sample=int(el.get('SampleModbusAddr')),
                     rate=int(el.get('sampleRateModbusAddr')), src=[src.get('0'), src.get('1')])
        break
    regs[:] = defaults


def put(ch, k, v):
    """Stores sample k of channel ch (0 = first half of the buffer, 1 = second half)."""
    if scope['int32']:
        addr, words = scope['start'] + ch * (scope['count'] // 2) + 2 * k, [v & 0xFFFF, (v >> 16) & 0xFFFF]
    else:
        addr, words = scope['start'] + ch * (scope['count'] // 2) + k, [v & 0xFFFF]
    for i, w in enumerate(words, addr):
        if 0 <= i < N:
            regs[i] = w


def samples_per_channel():
    return scope['count'] // 4 if scope['int32'] else scope['count'] // 2


# Current step (n samples per channel, k = 0..n-1, step at k0 = n // 10, A = 1000, tau = n / 8):
#   channel 1 (commanded current) = A if k >= k0 else 0
#   channel 2 (measured current)  = round(A * (1 - exp(-(k - k0) / tau))) if k >= k0 else 0
def fill_step():
    n = samples_per_channel()
    k0, tau, a = n // 10, max(1.0, n / 8), 1000
    for k in range(n):
        put(0, k, a if k >= k0 else 0)
        put(1, k, round(a * (1 - math.exp(-(k - k0) / tau))) if k >= k0 else 0)


# Sampling: for each channel, v = value in its source register, d = divisor register (0 -> 1).
#   period P = max(2, round(100 / d)) samples (a 100-tick signal recorded every d-th tick),
#   phase p = (k mod P) / P, amplitude A = 100 * (1 + v mod 100), shape by v mod 4:
#   0 sine A*sin(2*pi*p), 1 triangle A*(1 - 4*|p - 1/2|), 2 square (A if p < 1/2 else -A),
#   3 sawtooth A*(2p - 1); values rounded.
def fill_sample():
    n, d = samples_per_channel(), regs[scope['rate']] if 0 <= scope['rate'] < N else 1
    period = max(2, round(100 / (d or 1)))
    for ch in (0, 1):
        src = scope['src'][ch]
        v = regs[src] if src is not None and 0 <= src < N else 0
        a, shape = 100 * (1 + v % 100), v % 4
        for k in range(n):
            p = (k % period) / period
            y = (a * math.sin(2 * math.pi * p), a * (1 - 4 * abs(p - 0.5)),
                 a if p < 0.5 else -a, a * (2 * p - 1))[shape]
            put(ch, k, round(y))


def write(addr, values):
    with lock:
        regs[addr:addr + len(values)] = values
        for i, v in enumerate(values, addr):
            if v != 1:
                continue
            if i == reset_addr:
                regs[:] = defaults
                regs[i] = 0
            elif i == save_addr:
                regs[i] = 0
            elif scope and i == scope['step']:
                fill_step()
                regs[i] = 0
            elif scope and i == scope['sample']:
                fill_sample()
                regs[i] = 2


def handle(pdu):
    """Modbus PDU in, response PDU out."""
    f = pdu[0]
    exc = lambda code: bytes([f | 0x80, code])
    if f not in (3, 6, 16):
        return exc(1)
    if f in (3, 6) and len(pdu) != 5 or f == 16 and len(pdu) < 6:
        return exc(3)
    addr, n = struct.unpack('>HH', pdu[1:5])
    if f == 3:
        if not 1 <= n <= 125:
            return exc(3)
        if addr + n > N:
            return exc(2)
        with lock:
            return bytes([3, 2 * n]) + struct.pack('>%dH' % n, *regs[addr:addr + n])
    if f == 6:
        if addr >= N:
            return exc(2)
        write(addr, [n])
        return bytes(pdu)
    if not 1 <= n <= 123 or pdu[5] != 2 * n or len(pdu) != 6 + 2 * n:
        return exc(3)
    if addr + n > N:
        return exc(2)
    write(addr, list(struct.unpack('>%dH' % n, pdu[6:])))
    return bytes(pdu[:5])


def recv_exact(c, n):
    b = b''
    while len(b) < n:
        part = c.recv(n - len(b))
        if not part:
            return None
        b += part
    return b


def tcp_client(c, slave):
    c.setsockopt(socket.IPPROTO_TCP, socket.TCP_NODELAY, 1)
    with c:
        try:
            while True:
                head = recv_exact(c, 7)
                if head is None:
                    return
                tid, proto, length, unit = struct.unpack('>HHHB', head)
                if proto != 0 or not 2 <= length <= 254:
                    return
                pdu = recv_exact(c, length - 1)
                if pdu is None:
                    return
                rsp = handle(pdu) if unit == slave else bytes([pdu[0] | 0x80, 0x0B])
                c.sendall(struct.pack('>HHHB', tid, 0, len(rsp) + 1, unit) + rsp)
        except OSError:
            pass


def tcp_server(srv, slave):
    while True:
        c, _ = srv.accept()
        threading.Thread(target=tcp_client, args=(c, slave), daemon=True).start()


def crc16(data):
    crc = 0xFFFF
    for b in data:
        crc ^= b
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return crc


def rtu_serve(master, slave):
    """Frames by length (3 and 6: 8 bytes, 16: 9 + byte count). Other functions and leftovers
    end at a 50 ms silence on the line."""
    buf = bytearray()

    def answer(frame):
        if len(frame) >= 4 and crc16(frame[:-2]) == frame[-2] | frame[-1] << 8 and frame[0] == slave:
            rsp = bytes([slave]) + handle(bytes(frame[1:-2]))
            os.write(master, rsp + struct.pack('<H', crc16(rsp)))

    while True:
        if not select.select([master], [], [], 0.05)[0]:
            if buf and buf[1:2] not in (b'\x03', b'\x06', b'\x10'):
                answer(buf)
            buf.clear()
            continue
        buf += os.read(master, 4096)
        while len(buf) >= 2 and buf[1] in (3, 6, 16):
            n = 8 if buf[1] != 16 else (9 + buf[6] if len(buf) >= 7 else 0)
            if not n or len(buf) < n:
                break
            frame, buf = buf[:n], buf[n:]
            answer(frame)


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument('--xml', required=True)
    ap.add_argument('--tcp', type=int, required=True)
    ap.add_argument('--pty', required=True)
    ap.add_argument('--slave', type=int, default=1)
    args = ap.parse_args()
    load_product(args.xml)

    srv = socket.socket()
    srv.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    srv.bind(('127.0.0.1', args.tcp))
    srv.listen(8)

    master, slave_fd = os.openpty()  # slave_fd stays open so the pty never hangs up
    tty.setraw(slave_fd)
    tmp = args.pty + '.tmp%d' % os.getpid()
    os.symlink(os.ttyname(slave_fd), tmp)
    os.replace(tmp, args.pty)

    def stop(*_):
        try:
            os.unlink(args.pty)
        except OSError:
            pass
        os._exit(0)
    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)

    threading.Thread(target=tcp_server, args=(srv, args.slave), daemon=True).start()
    print('drive ready tcp=%d pty=%s' % (srv.getsockname()[1], args.pty), flush=True)
    rtu_serve(master, args.slave)


if __name__ == '__main__':
    main()
