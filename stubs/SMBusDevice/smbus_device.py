#!/usr/bin/python3
# Stand-in for the SMBus bus device that BOSSMBusClient drives through the Linux i2c-dev interface
# (/dev/i2c-N), for machines without an I2C adapter. It mounts a FUSE file system whose one file,
# i2c-1, behaves as the adapter's device file: the I2C_SLAVE ioctl selects a slave address, write()
# sends a telegram to it, read() returns the bus coupler's status register, then its reply.
# The coupler at --address is a small register device: a telegram [register, value, ...] stores
# the values from that register on; a telegram [register] asks for the register, and the status
# register then reports a valid one-byte reply, which the next read returns. A slave address with
# no device gives ENXIO on write, as the kernel does when no device acknowledges.
# Usage: smbus_device.py MOUNTPOINT [--address 0x20]   (root; runs until the mount is unmounted)
import errno, stat, sys, threading, time
from fusepy import FUSE, FuseOSError, Operations

I2C_SLAVE = 0x0703
VALID_REPLY, REPLY_1_BYTE = 0x08, 0x01


class Bus(Operations):
    def __init__(self, address):
        self.address = address
        self.registers = bytearray(256)
        self.selected = None
        self.reply = None          # byte waiting to be read after the status register
        self.status_read = False
        self.lock = threading.Lock()

    def getattr(self, path, fh=None):
        now = time.time()
        if path == "/":
            return dict(st_mode=stat.S_IFDIR | 0o755, st_nlink=2, st_ctime=now, st_mtime=now, st_atime=now)
        if path == "/i2c-1":
            return dict(st_mode=stat.S_IFREG | 0o666, st_nlink=1, st_size=0, st_ctime=now, st_mtime=now, st_atime=now)
        raise FuseOSError(errno.ENOENT)

    def readdir(self, path, fh):
        return [".", "..", "i2c-1"]

    def open(self, path, flags):
        if path != "/i2c-1":
            raise FuseOSError(errno.ENOENT)
        return 0

    def truncate(self, path, length, fh=None):
        return 0

    def ioctl(self, path, cmd, arg, fh, flags, data):
        if cmd != I2C_SLAVE:
            raise FuseOSError(errno.ENOTTY)
        with self.lock:
            self.selected = arg or 0
        return 0

    def write(self, path, buf, offset, fh):
        with self.lock:
            if self.selected != self.address:
                raise FuseOSError(errno.ENXIO)
            if len(buf) == 1:
                self.reply = self.registers[buf[0]]
            elif len(buf) > 1:
                start = buf[0]
                for i, value in enumerate(buf[1:]):
                    self.registers[(start + i) % 256] = value
                self.reply = None
            self.status_read = False
            return len(buf)

    def read(self, path, size, offset, fh):
        with self.lock:
            if not self.status_read:
                self.status_read = True
                return bytes([VALID_REPLY | REPLY_1_BYTE if self.reply is not None else 0])
            if self.reply is None or self.selected != self.address:
                raise FuseOSError(errno.ENXIO)
            reply, self.reply = self.reply, None
            return bytes([reply])


if __name__ == "__main__":
    address = int(sys.argv[sys.argv.index("--address") + 1], 0) if "--address" in sys.argv else 0x20
    FUSE(Bus(address), sys.argv[1], foreground=True, direct_io=True, nothreads=True)
