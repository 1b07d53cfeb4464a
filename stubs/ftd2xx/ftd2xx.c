/* Stand-in for FTDI's D2XX driver (FTD2XX.DLL) and the devices attached to it, for machines
   that have neither. It exports only the functions that UsbPort calls, with UsbPort's argument
   types. The attached devices come from FTD2XX_DEVICES ("SERIAL=DESCRIPTION;..."); each one is
   a loopback plug: what is written is queued and read back. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

enum { FT_OK, FT_INVALID_HANDLE, FT_DEVICE_NOT_FOUND, FT_DEVICE_NOT_OPENED, FT_IO_ERROR,
       FT_INSUFFICIENT_RESOURCES, FT_INVALID_PARAMETER, FT_INVALID_BAUD_RATE };

#define FT_LIST_NUMBER_ONLY 0x80000000u
#define FT_OPEN_BY_SERIAL_NUMBER 1u
#define FT_PURGE_RX 1u
#define MAX_DEVICES 16
#define NAME_SIZE 64
#define QUEUE_SIZE 65536

typedef struct
{
    char serial[NAME_SIZE];
    char description[NAME_SIZE];
    int open;
    uint8_t latency;
    uint32_t queued;
    uint8_t queue[QUEUE_SIZE];
} Device;

static Device devices[MAX_DEVICES];
static uint32_t deviceCount;
static int loaded;

static void copyName(char *to, const char *from, size_t length)
{
    if (length >= NAME_SIZE)
        length = NAME_SIZE - 1;
    memcpy(to, from, length);
    to[length] = 0;
}

static void loadDevices(void)
{
    const char *entry = getenv("FTD2XX_DEVICES");
    loaded = 1;
    while (entry && *entry && deviceCount < MAX_DEVICES)
    {
        const char *end = strchr(entry, ';');
        const char *equals = strchr(entry, '=');
        if (!end)
            end = entry + strlen(entry);
        if (equals && equals < end)
        {
            Device *device = &devices[deviceCount++];
            copyName(device->serial, entry, equals - entry);
            copyName(device->description, equals + 1, end - equals - 1);
        }
        entry = *end ? end + 1 : end;
    }
}

static uint32_t attached(void)
{
    if (!loaded)
        loadDevices();
    return deviceCount;
}

/* Handles are a device's index plus one, valid while the device is open. */
static Device *openDevice(uint32_t handle)
{
    if (handle == 0 || handle > attached() || !devices[handle - 1].open)
        return NULL;
    return &devices[handle - 1];
}

static void resetDevice(Device *device)
{
    device->latency = 16;
    device->queued = 0;
}

static int openIndex(uint32_t index, uint32_t *handle)
{
    if (index >= attached())
        return FT_DEVICE_NOT_FOUND;
    if (devices[index].open)
        return FT_DEVICE_NOT_OPENED;
    devices[index].open = 1;
    resetDevice(&devices[index]);
    *handle = index + 1;
    return FT_OK;
}

int FT_ListDevices(void *arg1, void *arg2, uint32_t flags)
{
    uint32_t index = (uint32_t)(uintptr_t)arg1;
    if (flags & FT_LIST_NUMBER_ONLY)
    {
        *(uint32_t *)arg1 = attached();
        return FT_OK;
    }
    if (index >= attached())
        return FT_DEVICE_NOT_FOUND;
    strcpy(arg2, flags & FT_OPEN_BY_SERIAL_NUMBER ? devices[index].serial : devices[index].description);
    return FT_OK;
}

int FT_Open(uint32_t index, uint32_t *handle)
{
    return openIndex(index, handle);
}

int FT_OpenEx(void *arg, uint32_t flags, uint32_t *handle)
{
    for (uint32_t i = 0; i < attached(); i++)
    {
        const char *name = flags == FT_OPEN_BY_SERIAL_NUMBER ? devices[i].serial : devices[i].description;
        if (strncmp(arg, name, NAME_SIZE) == 0)
            return openIndex(i, handle);
    }
    return FT_DEVICE_NOT_FOUND;
}

int FT_Close(uint32_t handle)
{
    Device *device = openDevice(handle);
    if (!device)
        return FT_INVALID_HANDLE;
    device->open = 0;
    return FT_OK;
}

int FT_Read(uint32_t handle, void *buffer, uint32_t count, uint32_t *returned)
{
    Device *device = openDevice(handle);
    if (!device)
        return FT_INVALID_HANDLE;
    if (count > device->queued)
        count = device->queued;
    memcpy(buffer, device->queue, count);
    memmove(device->queue, device->queue + count, device->queued - count);
    device->queued -= count;
    *returned = count;
    return FT_OK;
}

int FT_Write(uint32_t handle, void *buffer, uint32_t count, uint32_t *written)
{
    Device *device = openDevice(handle);
    if (!device)
        return FT_INVALID_HANDLE;
    if (count > QUEUE_SIZE - device->queued)
        count = QUEUE_SIZE - device->queued;
    memcpy(device->queue + device->queued, buffer, count);
    device->queued += count;
    *written = count;
    return FT_OK;
}

int FT_ResetDevice(uint32_t handle)
{
    Device *device = openDevice(handle);
    if (!device)
        return FT_INVALID_HANDLE;
    resetDevice(device);
    return FT_OK;
}

int FT_SetBaudRate(uint32_t handle, uint32_t baudRate)
{
    if (!openDevice(handle))
        return FT_INVALID_HANDLE;
    return baudRate < 183 || baudRate > 3000000 ? FT_INVALID_BAUD_RATE : FT_OK;
}

int FT_Purge(uint32_t handle, uint32_t mask)
{
    Device *device = openDevice(handle);
    if (!device)
        return FT_INVALID_HANDLE;
    if (mask & FT_PURGE_RX)
        device->queued = 0;
    return FT_OK;
}

int FT_SetTimeouts(uint32_t handle, uint32_t readTimeout, uint32_t writeTimeout)
{
    return openDevice(handle) ? FT_OK : FT_INVALID_HANDLE;
}

int FT_GetQueueStatus(uint32_t handle, uint32_t *amountInRxQueue)
{
    Device *device = openDevice(handle);
    if (!device)
        return FT_INVALID_HANDLE;
    *amountInRxQueue = device->queued;
    return FT_OK;
}

int FT_GetStatus(uint32_t handle, uint32_t *amountInRxQueue, uint32_t *amountInTxQueue, uint32_t *eventStatus)
{
    int status = FT_GetQueueStatus(handle, amountInRxQueue);
    if (status == FT_OK)
        *amountInTxQueue = *eventStatus = 0;
    return status;
}

int FT_GetLatencyTimer(uint32_t handle, uint8_t *timer)
{
    Device *device = openDevice(handle);
    if (!device)
        return FT_INVALID_HANDLE;
    *timer = device->latency;
    return FT_OK;
}

int FT_SetLatencyTimer(uint32_t handle, uint8_t timer)
{
    Device *device = openDevice(handle);
    if (!device)
        return FT_INVALID_HANDLE;
    if (timer < 2)
        return FT_INVALID_PARAMETER;
    device->latency = timer;
    return FT_OK;
}

static int validTransferSize(uint32_t size)
{
    return size >= 64 && size <= 65536 && size % 64 == 0;
}

int FT_SetUSBParameters(uint32_t handle, uint32_t inTransferSize, uint32_t outTransferSize)
{
    if (!openDevice(handle))
        return FT_INVALID_HANDLE;
    return validTransferSize(inTransferSize) && validTransferSize(outTransferSize) ? FT_OK : FT_INVALID_PARAMETER;
}

int FT_GetComPortNumber(uint32_t handle, uint32_t *comPortNumber)
{
    Device *device = openDevice(handle);
    if (!device)
        return FT_INVALID_HANDLE;
    *comPortNumber = (uint32_t)(device - devices) + 1;
    return FT_OK;
}
