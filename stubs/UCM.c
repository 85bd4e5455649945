/*
 * A plain stand-in for the UCM board and its vendor driver, built into libUCM.so beside the
 * panel. It is not the driver: it holds a fixed rig in memory and answers the driver calls that
 * the panel makes on it. Every call returns a status, UCM_OK (0) on success, and
 * UCM_StatusToMSG gives the text of each code.
 *
 * The rig: board 0 "UCM-SSC" (the SSC type) with XMB modules in slots 0 and 3, and board 1
 * "UCM-IO16" with one in slot 1. Each module has 256 registers, and 256 SPI registers of its
 * own for each of the 4 SPI modes. The wiring, so that every display can be driven from the
 * panel itself: the 16 isolated inputs read back the isolated outputs, the 8 status bits the
 * low byte of the open-drain outputs, and the 8 TTL lines their high byte.
 */
#include <string.h>

enum {
    UCM_OK, UCM_ERR_BOARD, UCM_ERR_HANDLE, UCM_ERR_SLOT, UCM_ERR_REGISTER, UCM_ERR_MODE,
    UCM_STATUS_COUNT
};

static const char *messages[UCM_STATUS_COUNT] = {
    "UCM: OK",
    "UCM: no such board",
    "UCM: the board is not open",
    "UCM: no XMB module in this slot",
    "UCM: no such XMB register",
    "UCM: no such SPI mode",
};

#define BOARDS 2
#define SLOTS 16
#define REGISTERS 256
#define SPI_MODES 4

/* One entry of a device list, as the panel's ST_UCMInfo lays it out: 268 bytes. */
typedef struct {
    int Slot;
    unsigned int Serial;
    unsigned int Version;
    char Name[256];
} ST_UCMInfo;

typedef struct {
    const char *name;
    unsigned int serial;
    unsigned int reg[REGISTERS];
    unsigned int spi[SPI_MODES][REGISTERS];
} Module;

typedef struct {
    const char *name;
    unsigned int serial;
    int open;
    unsigned int iso_out;
    unsigned int od_out;
    Module *slot[SLOTS];
} Board;

static Module modules[] = { { "XMB-DIO", 2001 }, { "XMB-ADC", 2002 }, { "XMB-DAC", 2003 } };

static Board rig[BOARDS] = {
    { "UCM-SSC", 1001, 0, 0, 0, { [0] = &modules[0], [3] = &modules[1] } },
    { "UCM-IO16", 1002, 0, 0, 0, { [1] = &modules[2] } },
};

#define VERSION 0x0102

static void fill(ST_UCMInfo *info, int slot, unsigned int serial, const char *name)
{
    info->Slot = slot;
    info->Serial = serial;
    info->Version = VERSION;
    strncpy(info->Name, name, sizeof info->Name - 1);
    info->Name[sizeof info->Name - 1] = 0;
}

/* A handle is the board's index + 1, and stands only while the board is open. */
static Board *board_of(int handle)
{
    if (handle < 1 || handle > BOARDS || !rig[handle - 1].open)
        return NULL;
    return &rig[handle - 1];
}

const char *UCM_StatusToMSG(int status)
{
    if (status < 0 || status >= UCM_STATUS_COUNT)
        return "UCM: unknown status";
    return messages[status];
}

int UCM_ScanDevices(ST_UCMInfo *list, int max, int *found)
{
    *found = 0;
    for (int index = 0; index < BOARDS && index < max; index++)
        fill(&list[(*found)++], index, rig[index].serial, rig[index].name);
    return UCM_OK;
}

int UCM_Open(int index, int *handle)
{
    if (index < 0 || index >= BOARDS)
        return UCM_ERR_BOARD;
    rig[index].open = 1;
    *handle = index + 1;
    return UCM_OK;
}

int UCM_Close(int handle)
{
    Board *board = board_of(handle);
    if (!board)
        return UCM_ERR_HANDLE;
    board->open = 0;
    return UCM_OK;
}

/* Only the bits in mask take those of value; the others keep theirs. */
static int set_outputs(int handle, int open_drain, unsigned int mask, unsigned int value)
{
    Board *board = board_of(handle);
    if (!board)
        return UCM_ERR_HANDLE;
    unsigned int *reg = open_drain ? &board->od_out : &board->iso_out;
    *reg = (*reg & ~mask) | (value & mask & 0xFFFF);
    return UCM_OK;
}

int UCM_SetIsolatedOUT(int handle, unsigned int mask, unsigned int value)
{
    return set_outputs(handle, 0, mask, value);
}

int UCM_SetOpenDrainOUT(int handle, unsigned int mask, unsigned int value)
{
    return set_outputs(handle, 1, mask, value);
}

enum { ISO_OUT, OD_OUT, ISO_IN, STATUS, TTL };

static int read_register(int handle, int which, unsigned int *value)
{
    Board *board = board_of(handle);
    if (!board)
        return UCM_ERR_HANDLE;
    switch (which) {
    case ISO_OUT:
    case ISO_IN:
        *value = board->iso_out;
        break;
    case OD_OUT:
        *value = board->od_out;
        break;
    case STATUS:
        *value = board->od_out & 0xFF;
        break;
    default:
        *value = board->od_out >> 8;
    }
    return UCM_OK;
}

int UCM_GetIsolatedOUT(int handle, unsigned int *value) { return read_register(handle, ISO_OUT, value); }
int UCM_GetOpenDrainOUT(int handle, unsigned int *value) { return read_register(handle, OD_OUT, value); }
int UCM_GetIsolatedIN(int handle, unsigned int *value) { return read_register(handle, ISO_IN, value); }
int UCM_GetStatus(int handle, unsigned int *value) { return read_register(handle, STATUS, value); }
int UCM_GetTTL(int handle, unsigned int *value) { return read_register(handle, TTL, value); }

int UCM_XMBScan(int handle, ST_UCMInfo *list, int max, int *found)
{
    Board *board = board_of(handle);
    if (!board)
        return UCM_ERR_HANDLE;
    *found = 0;
    for (int slot = 0; slot < SLOTS && *found < max; slot++)
        if (board->slot[slot])
            fill(&list[(*found)++], slot, board->slot[slot]->serial, board->slot[slot]->name);
    return UCM_OK;
}

/* Finds an XMB register: a plain one, or with spi set the SPI register of that mode. */
static int xmb_register(int handle, unsigned int slot, unsigned int reg, int spi, unsigned int mode,
                        unsigned int **cell)
{
    Board *board = board_of(handle);
    if (!board)
        return UCM_ERR_HANDLE;
    if (slot >= SLOTS || !board->slot[slot])
        return UCM_ERR_SLOT;
    if (reg >= REGISTERS)
        return UCM_ERR_REGISTER;
    if (spi && mode >= SPI_MODES)
        return UCM_ERR_MODE;
    *cell = spi ? &board->slot[slot]->spi[mode][reg] : &board->slot[slot]->reg[reg];
    return UCM_OK;
}

int UCM_XMBRead(int handle, unsigned int slot, unsigned int reg, unsigned int *value)
{
    unsigned int *cell;
    int status = xmb_register(handle, slot, reg, 0, 0, &cell);
    if (status == UCM_OK)
        *value = *cell;
    return status;
}

int UCM_XMBWrite(int handle, unsigned int slot, unsigned int reg, unsigned int value)
{
    unsigned int *cell;
    int status = xmb_register(handle, slot, reg, 0, 0, &cell);
    if (status == UCM_OK)
        *cell = value;
    return status;
}

int UCM_XMBReadSPI(int handle, unsigned int slot, unsigned int reg, unsigned int mode, unsigned int *value)
{
    unsigned int *cell;
    int status = xmb_register(handle, slot, reg, 1, mode, &cell);
    if (status == UCM_OK)
        *value = *cell;
    return status;
}

int UCM_XMBWriteSPI(int handle, unsigned int slot, unsigned int reg, unsigned int mode, unsigned int value)
{
    unsigned int *cell;
    int status = xmb_register(handle, slot, reg, 1, mode, &cell);
    if (status == UCM_OK)
        *cell = value;
    return status;
}
