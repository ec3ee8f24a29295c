/* Stand-in for the camera USB board library SVUSB2Core (P/Invoked by 021 SyriZa as
 * SVUSB2Core_x64.v2.0.dll): a board's RS-232 link through the camera, and its 8-bit FPGA
 * registers. The RS-232 line of a board is a TCP connection to 127.0.0.1, port from the
 * environment: SVUSB2_RS232_PORT_<serial> for one board, else SVUSB2_RS232_PORT for any serial.
 * With neither set no board is found. The registers are kept in memory; the baud rate is noted. */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <netinet/tcp.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

#define SV_OK 0
#define SVERR_NO_DEVICE (-1)
#define SVERR_HANDLE (-2)
#define SVERR_IO (-3)

typedef struct
{
    int fd;
    unsigned baudrate;
    unsigned char regs[256];
} board_t;

int SVUsb2OpenBoardWithSerial(void **handle, const char *serial, const char *fpgaFile, void **mutex, int *devWasOpen)
{
    char name[256];
    const char *port;
    struct sockaddr_in addr;
    board_t *b;
    int fd, one = 1;

    *handle = NULL;
    snprintf(name, sizeof name, "SVUSB2_RS232_PORT_%s", serial ? serial : "");
    port = getenv(name);
    if (!port)
        port = getenv("SVUSB2_RS232_PORT");
    if (!port)
        return SVERR_NO_DEVICE;
    fd = socket(AF_INET, SOCK_STREAM, 0);
    memset(&addr, 0, sizeof addr);
    addr.sin_family = AF_INET;
    addr.sin_port = htons((unsigned short)atoi(port));
    addr.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    if (fd < 0 || connect(fd, (struct sockaddr *)&addr, sizeof addr) != 0)
    {
        if (fd >= 0)
            close(fd);
        return SVERR_NO_DEVICE;
    }
    setsockopt(fd, IPPROTO_TCP, TCP_NODELAY, &one, sizeof one);
    b = calloc(1, sizeof *b);
    b->fd = fd;
    *handle = b;
    if (devWasOpen)
        *devWasOpen = 0;
    return SV_OK;
}

int SVUsb2CloseBoard(void *handle)
{
    board_t *b = handle;
    if (!b)
        return SVERR_HANDLE;
    close(b->fd);
    free(b);
    return SV_OK;
}

int SVUsb2WriteFpgaReg8(void *handle, unsigned char addr, unsigned char data)
{
    if (!handle)
        return SVERR_HANDLE;
    ((board_t *)handle)->regs[addr] = data;
    return SV_OK;
}

int SVUsb2ReadFpgaReg8(void *handle, unsigned char addr, unsigned char *data)
{
    if (!handle)
        return SVERR_HANDLE;
    *data = ((board_t *)handle)->regs[addr];
    return SV_OK;
}

int SVUsb2RS232Init(void *handle, unsigned baudrate, int parityOn, int invSender, int invReceiver)
{
    if (!handle)
        return SVERR_HANDLE;
    ((board_t *)handle)->baudrate = baudrate;
    return SV_OK;
}

int SVUsb2RS232Send(void *handle, const unsigned char *data, unsigned size)
{
    board_t *b = handle;
    unsigned done = 0;
    if (!b)
        return SVERR_HANDLE;
    while (done < size)
    {
        ssize_t n = send(b->fd, data + done, size - done, MSG_NOSIGNAL);
        if (n <= 0)
            return SVERR_IO;
        done += (unsigned)n;
    }
    return SV_OK;
}

/* Returns what has arrived, waiting at most 1 ms for the first byte. */
int SVUsb2RS232Recv(void *handle, unsigned char *data, unsigned size, unsigned *read)
{
    board_t *b = handle;
    struct pollfd p;
    ssize_t n;
    if (!b)
        return SVERR_HANDLE;
    *read = 0;
    p.fd = b->fd;
    p.events = POLLIN;
    if (size == 0 || poll(&p, 1, 1) <= 0)
        return SV_OK;
    n = recv(b->fd, data, size, MSG_DONTWAIT);
    if (n == 0)
        return SVERR_IO;
    if (n > 0)
        *read = (unsigned)n;
    return SV_OK;
}
