/* Stand-in for the camera USB board library SVUSB2Core (SVUSB2Core_x64.v2.0.dll), P/Invoked by
 * 021 SyriZa (RS-232 through the camera) and 023 Module1 (FPGA registers and the SPI bus behind
 * them). Mono finds it as libSVUSB2Core_x64.v2.0.so beside the assembly.
 *
 * A board is known by its serial number; every serial opens. Per board:
 * - 256 8-bit FPGA registers;
 * - the SPI bus bit-banged over them: chip select in register 133, LOAD 132 high for a frame,
 *   MOSI 134 sampled at each rising edge of CLK 167; a frame is 1 bit (1 read, 0 write), 15
 *   address bits and 16 data bits, MSB first. A write takes effect when LOAD falls; for a read
 *   the slave shows the data on MISO (register 135) after the address, one bit per clock.
 *   Each chip select has 32768 16-bit registers; writing 0x2050 to register 0x30 copies them to
 *   the board EEPROM, which is loaded into them when the board is first opened (kept in files
 *   <serial>.cs<N> in $SVUSB2_EEPROM_DIR if set);
 * - its RS-232 line: a TCP connection to 127.0.0.1, port $SVUSB2_RS232_PORT_<serial> or else
 *   $SVUSB2_RS232_PORT, made by RS232Init. Without one, sending fails and nothing is received. */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <netinet/tcp.h>
#include <poll.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

#define SV_OK 0
#define SVERR_HANDLE (-2)
#define SVERR_IO (-3)
#define REG_LOAD 132
#define REG_CS 133
#define REG_MOSI 134
#define REG_MISO 135
#define REG_CLK 167
#define ADDR_BITS 15
#define DATA_BITS 16
#define NREGS (1 << ADDR_BITS)
#define NCS 8
#define MAX_BOARDS 16

typedef struct
{
    char serial[128];
    unsigned char regs[256];
    unsigned short *spi[NCS], *eeprom[NCS];
    int nbits, readbit;
    unsigned long long bits;
    long readvalue;
} board_t;

typedef struct
{
    board_t *board;
    int fd;
    unsigned baudrate;
} handle_t;

static board_t boards[MAX_BOARDS];
static int nboards;
static pthread_mutex_t boards_lock = PTHREAD_MUTEX_INITIALIZER;

static void eeprom_file(char *path, size_t size, const board_t *b, int cs)
{
    const char *dir = getenv("SVUSB2_EEPROM_DIR");
    if (dir)
        snprintf(path, size, "%s/%s.cs%d", dir, b->serial, cs);
    else
        path[0] = 0;
}

static unsigned short *bank(unsigned short **banks, int cs)
{
    if (!banks[cs])
        banks[cs] = calloc(NREGS, sizeof(unsigned short));
    return banks[cs];
}

static board_t *find_board(const char *serial)
{
    int i, cs;
    char path[512];
    FILE *f;
    board_t *b;

    for (i = 0; i < nboards; i++)
        if (strcmp(boards[i].serial, serial) == 0)
            return &boards[i];
    if (nboards == MAX_BOARDS)
        return NULL;
    b = &boards[nboards++];
    snprintf(b->serial, sizeof b->serial, "%s", serial);
    b->readvalue = -1;
    for (cs = 0; cs < NCS; cs++)
    {
        eeprom_file(path, sizeof path, b, cs);
        if (path[0] && (f = fopen(path, "rb")) != NULL)
        {
            if (fread(bank(b->eeprom, cs), sizeof(unsigned short), NREGS, f) != NREGS)
                memset(b->eeprom[cs], 0, NREGS * sizeof(unsigned short));
            fclose(f);
        }
        if (b->eeprom[cs])
            memcpy(bank(b->spi, cs), b->eeprom[cs], NREGS * sizeof(unsigned short));
    }
    return b;
}

int SVUsb2OpenBoardWithSerial(void **handle, const char *serial, const char *fpgaFile, void **mutex, int *devWasOpen)
{
    handle_t *h;
    board_t *b;

    pthread_mutex_lock(&boards_lock);
    b = find_board(serial ? serial : "");
    pthread_mutex_unlock(&boards_lock);

    *handle = NULL;
    if (!b)
        return SVERR_HANDLE;
    h = calloc(1, sizeof *h);
    h->board = b;
    h->fd = -1;
    *handle = h;
    if (mutex)
        *mutex = h;
    if (devWasOpen)
        *devWasOpen = 0;
    return SV_OK;
}

int SVUsb2CloseBoard(void *handle)
{
    handle_t *h = handle;
    if (!h)
        return SVERR_HANDLE;
    if (h->fd >= 0)
        close(h->fd);
    free(h);
    return SV_OK;
}

static void end_frame(board_t *b)
{
    int cs = b->regs[REG_CS] % NCS, addr;
    unsigned data;
    char path[512];
    FILE *f;

    if (b->readvalue < 0 && b->nbits == 1 + ADDR_BITS + DATA_BITS && !(b->bits >> (ADDR_BITS + DATA_BITS) & 1))
    {
        addr = (int)(b->bits >> DATA_BITS) & (NREGS - 1);
        data = (unsigned)b->bits & 0xFFFF;
        if (addr == 0x30 && data == 0x2050)
        {
            memcpy(bank(b->eeprom, cs), bank(b->spi, cs), NREGS * sizeof(unsigned short));
            eeprom_file(path, sizeof path, b, cs);
            if (path[0] && (f = fopen(path, "wb")) != NULL)
            {
                fwrite(b->eeprom[cs], sizeof(unsigned short), NREGS, f);
                fclose(f);
            }
        }
        else
            bank(b->spi, cs)[addr] = (unsigned short)data;
    }
    b->nbits = 0;
    b->bits = 0;
    b->readvalue = -1;
}

static void clock_edge(board_t *b)
{
    if (b->readvalue >= 0)
    {
        b->readbit++;
        b->regs[REG_MISO] = b->readbit < DATA_BITS ? (b->readvalue >> (DATA_BITS - 1 - b->readbit)) & 1 : 0;
        return;
    }
    b->bits = b->bits << 1 | (b->regs[REG_MOSI] & 1);
    b->nbits++;
    if (b->nbits == 1 + ADDR_BITS && (b->bits >> ADDR_BITS & 1))
    {
        b->readvalue = bank(b->spi, b->regs[REG_CS] % NCS)[b->bits & (NREGS - 1)];
        b->readbit = 0;
        b->regs[REG_MISO] = (b->readvalue >> (DATA_BITS - 1)) & 1;
    }
}

int SVUsb2WriteFpgaReg8(void *handle, unsigned char addr, unsigned char data)
{
    board_t *b;
    unsigned char old;
    if (!handle)
        return SVERR_HANDLE;
    b = ((handle_t *)handle)->board;
    old = b->regs[addr];
    b->regs[addr] = data;
    if (addr == REG_LOAD && !old && data)
    {
        b->nbits = 0;
        b->bits = 0;
        b->readvalue = -1;
    }
    else if (addr == REG_LOAD && old && !data)
        end_frame(b);
    else if (addr == REG_CLK && !old && data && b->regs[REG_LOAD])
        clock_edge(b);
    return SV_OK;
}

int SVUsb2ReadFpgaReg8(void *handle, unsigned char addr, unsigned char *data)
{
    if (!handle)
        return SVERR_HANDLE;
    *data = ((handle_t *)handle)->board->regs[addr];
    return SV_OK;
}

int SVUsb2RS232Init(void *handle, unsigned baudrate, int parityOn, int invSender, int invReceiver)
{
    handle_t *h = handle;
    char name[256];
    const char *port;
    struct sockaddr_in addr;
    int one = 1;

    if (!h)
        return SVERR_HANDLE;
    h->baudrate = baudrate;
    snprintf(name, sizeof name, "SVUSB2_RS232_PORT_%s", h->board->serial);
    port = getenv(name);
    if (!port)
        port = getenv("SVUSB2_RS232_PORT");
    if (!port || h->fd >= 0)
        return SV_OK;
    memset(&addr, 0, sizeof addr);
    addr.sin_family = AF_INET;
    addr.sin_port = htons((unsigned short)atoi(port));
    addr.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    h->fd = socket(AF_INET, SOCK_STREAM, 0);
    if (h->fd >= 0 && connect(h->fd, (struct sockaddr *)&addr, sizeof addr) != 0)
    {
        close(h->fd);
        h->fd = -1;
    }
    if (h->fd >= 0)
        setsockopt(h->fd, IPPROTO_TCP, TCP_NODELAY, &one, sizeof one);
    return SV_OK;
}

int SVUsb2RS232Send(void *handle, const unsigned char *data, unsigned size)
{
    handle_t *h = handle;
    unsigned done = 0;
    if (!h)
        return SVERR_HANDLE;
    if (h->fd < 0)
        return SVERR_IO;
    while (done < size)
    {
        ssize_t n = send(h->fd, data + done, size - done, MSG_NOSIGNAL);
        if (n <= 0)
            return SVERR_IO;
        done += (unsigned)n;
    }
    return SV_OK;
}

/* Returns what has arrived, waiting at most 1 ms for it. */
int SVUsb2RS232Recv(void *handle, unsigned char *data, unsigned size, unsigned *read)
{
    handle_t *h = handle;
    struct pollfd p;
    ssize_t n;
    if (!h)
        return SVERR_HANDLE;
    *read = 0;
    if (h->fd < 0 || size == 0)
    {
        usleep(1000);
        return SV_OK;
    }
    p.fd = h->fd;
    p.events = POLLIN;
    if (poll(&p, 1, 1) <= 0)
        return SV_OK;
    n = recv(h->fd, data, size, MSG_DONTWAIT);
    if (n == 0)
        return SVERR_IO;
    if (n > 0)
        *read = (unsigned)n;
    return SV_OK;
}
