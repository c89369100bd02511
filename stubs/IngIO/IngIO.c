/*
 * Stand-in for the USB-to-PXI chassis driver IngIO.dll, built here as a shared library named IngIO.dll.
 * It exports the 58 functions that IngotInterface.LoadLibrary binds, with the signatures of the delegates
 * in IngotHelpers (bool is a 4-byte int, strings are char buffers of IngotInterface.StringSize).
 *
 * The attached chassis are the lines of the text file that the environment variable INGIO_CHASSIS_LIST
 * names, read again at each ingSearchForAttachedChassis:  <unique id> <serial> <model> <PID in hex>
 * (blank lines and lines starting with # are skipped). The chassis' flash, its licenses, is the file
 * "<list file>.<unique id>.lic" beside the list. Every other setting lives in memory while the chassis
 * stays listed. An id that is not attached answers CHASSIS_NOT_FOUND from every function.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define NONE 0
#define CHASSIS_NOT_FOUND -1
#define WRITE_FAILURE -2
#define BAD_DATA -4
#define BAD_ADDRESS -5
#define PXI_MODULE_NOT_FOUND -6
#define BAD_ADC -7
#define TRIG_NOT_FOUND -14
#define DATA_NOT_FOUND -12
#define DATA_STRUCTURE_NOT_INITIALIZED -17
#define DATA_BUFFER_TOO_SMALL -20

#define VID 0x2A8D
#define MAX_CHASSIS 32
#define SLOTS 18
#define TRIGGERS 13
#define REGISTERS 256
#define FANS 3
#define ID_SIZE 17
#define SN_SIZE 32
#define NAME_SIZE 256
#define FX_GET_DEVICE_CAPABILITIES 31
#define FX_GET_DEVICE_IDENTITY 41

static const uint32_t supported_pids[] = { 0x1A01, 0x1A02, 0x1A03 };
static const double adc_values[] = { 1.5, 2.5, 12.0, 3.3, 3.3, 5.0, 1.25, 1.0, 11.5, 0.0, 31.0, 38.5, 1.7 };

typedef struct {
    int present;
    char model[SN_SIZE], man_number[SN_SIZE], serial[SN_SIZE];
    uint16_t pid;
} Module;

typedef struct {
    char id[ID_SIZE], serial[SN_SIZE], model[SN_SIZE], inst_model[SN_SIZE], inst_serial[SN_SIZE];
    uint32_t pid, dac, fan_position, internal_trigger[TRIGGERS], trigger_direction[TRIGGERS];
    uint32_t registers[REGISTERS];
    int initialized, ref10_in, ref10_out, ref100_out, identify, fan_auto, trigger_invert[TRIGGERS];
    double fan_speed, temp_log[4];
    uint16_t module_count, slot_count;
    Module modules[SLOTS + 1];
    char fw_names[3][NAME_SIZE];
} Chassis;

static Chassis chassis[MAX_CHASSIS];
static int chassis_count;
static char list_path[4096];

static void copy(char *to, const char *from, size_t size)
{
    snprintf(to, size, "%s", from);
}

static Chassis *find(const char *id)
{
    for (int i = 0; i < chassis_count; i++)
        if (strcmp(chassis[i].id, id) == 0)
            return &chassis[i];
    return NULL;
}

#define FIND(c, id) Chassis *c = find(id); if (!c) return CHASSIS_NOT_FOUND

static void init_chassis(Chassis *c, const char *id, const char *serial, const char *model, uint32_t pid)
{
    memset(c, 0, sizeof *c);
    copy(c->id, id, ID_SIZE);
    copy(c->serial, serial, SN_SIZE);
    copy(c->model, model, SN_SIZE);
    c->pid = pid;
    c->initialized = pid != supported_pids[1];
    c->fan_auto = 1;
    c->fan_speed = 50.0;
    c->slot_count = SLOTS;
    for (int i = 0; i < TRIGGERS; i++)
        c->trigger_direction[i] = 12;
    double temps[4] = { 41.5, 24.0, 36.0, 21.5 };
    memcpy(c->temp_log, temps, sizeof temps);
}

static void license_path(const Chassis *c, char *path, size_t size)
{
    snprintf(path, size, "%s.%s.lic", list_path, c->id);
}

/* Byte writer for ingChassisFx answers, in the layout stubs/Keysight.Ccl.Licensing.Api parses. */
typedef struct { uint8_t *data; uint32_t size, used; } Writer;

static void put(Writer *w, const void *bytes, uint32_t n)
{
    if (w->used + n <= w->size)
        memcpy(w->data + w->used, bytes, n);
    w->used += n;
}

static void put_int(Writer *w, int32_t v)
{
    uint8_t b[4] = { v & 0xFF, (v >> 8) & 0xFF, (v >> 16) & 0xFF, (v >> 24) & 0xFF };
    put(w, b, 4);
}

static void put_block(Writer *w, const void *bytes, uint32_t n)
{
    put_int(w, (int32_t)n);
    put(w, bytes, n);
}

static void put_string(Writer *w, const char *s)
{
    put_block(w, s, (uint32_t)strlen(s));
}

static uint64_t fnv1a(uint64_t h, const void *bytes, size_t n)
{
    for (size_t i = 0; i < n; i++)
        h = (h ^ ((const uint8_t *)bytes)[i]) * 0x100000001B3ULL;
    return h;
}

/* ---- Driver and search ---- */

int ingGetDLLVersion(uint32_t *major, uint32_t *minor, uint32_t *build, uint32_t *rev)
{
    *major = 0; *minor = 1; *build = 1; *rev = 0;
    return NONE;
}

int ingGetNumSupportedChassis(uint32_t *n)
{
    *n = sizeof supported_pids / sizeof supported_pids[0];
    return NONE;
}

int ingGetSupportedChassisPID(uint32_t index, uint32_t *pid)
{
    if (index >= sizeof supported_pids / sizeof supported_pids[0])
        return BAD_DATA;
    *pid = supported_pids[index];
    return NONE;
}

int ingSearchForAttachedChassis(uint32_t *n)
{
    static Chassis found[MAX_CHASSIS];
    const char *path = getenv("INGIO_CHASSIS_LIST");
    int count = 0;
    char line[512], id[ID_SIZE], serial[SN_SIZE], model[SN_SIZE];
    unsigned pid;

    if (!path || strcmp(path, list_path) != 0)
        chassis_count = 0; /* another list: other chassis */
    copy(list_path, path ? path : "", sizeof list_path);

    FILE *f = path ? fopen(path, "r") : NULL;
    while (f && count < MAX_CHASSIS && fgets(line, sizeof line, f))
    {
        if (line[0] == '#' || sscanf(line, "%16s %31s %31s %x", id, serial, model, &pid) != 4)
            continue;
        Chassis *known = find(id);
        if (known)
            found[count] = *known;
        else
            init_chassis(&found[count], id, serial, model, pid);
        count++;
    }
    if (f)
        fclose(f);

    memcpy(chassis, found, sizeof(Chassis) * count);
    chassis_count = count;
    *n = (uint32_t)count;
    return NONE;
}

int ingGetChassisUniqueID(uint32_t index, char *id)
{
    if (index >= (uint32_t)chassis_count)
        return CHASSIS_NOT_FOUND;
    copy(id, chassis[index].id, ID_SIZE);
    return NONE;
}

int ingGetChassisInfo(const char *id, char *serial, char *vendor, char *model, uint32_t *vid, uint32_t *pid)
{
    FIND(c, id);
    if (!c->initialized)
        return DATA_STRUCTURE_NOT_INITIALIZED;
    copy(serial, c->serial, SN_SIZE);
    copy(vendor, "Keysight Technologies", NAME_SIZE);
    copy(model, c->model, SN_SIZE);
    *vid = VID;
    *pid = c->pid;
    return NONE;
}

int ingInitializeDataStructures(const char *id)
{
    FIND(c, id);
    c->initialized = 1;
    return NONE;
}

/* ---- PXI modules ---- */

int ingGetNumPXIModules(const char *id, uint32_t *n)
{
    FIND(c, id);
    *n = 0;
    for (int s = 1; s <= SLOTS; s++)
        *n += c->modules[s].present;
    return NONE;
}

int ingGetPXIModuleInfo(const char *id, uint32_t index, char *vendor, char *model, char *chassis_sn, char *device_path,
                        uint32_t *vid, uint32_t *pid, char *connection, uint32_t *slot)
{
    FIND(c, id);
    for (uint32_t s = 1; s <= SLOTS; s++)
    {
        const Module *m = &c->modules[s];
        if (!m->present || index-- != 0)
            continue;
        copy(vendor, "Keysight Technologies", NAME_SIZE);
        copy(model, m->model, SN_SIZE);
        copy(chassis_sn, c->serial, SN_SIZE);
        snprintf(device_path, 2048, "\\\\?\\USB#VID_%04X&PID_%04X#%s#{a5dcbf10-6530-11d2-901f-00c04fb951ed}", VID, m->pid, m->serial);
        copy(connection, "High speed", NAME_SIZE);
        *vid = VID;
        *pid = m->pid;
        *slot = s;
        return NONE;
    }
    return PXI_MODULE_NOT_FOUND;
}

int ingGetModuleIdentifier(const char *id, uint32_t slot, char *model, char *man_number, char *serial, uint16_t *pid)
{
    FIND(c, id);
    if (slot < 1 || slot > SLOTS)
        return PXI_MODULE_NOT_FOUND;
    const Module *m = &c->modules[slot];
    if (!m->present)
        return DATA_NOT_FOUND;
    copy(model, m->model, SN_SIZE);
    copy(man_number, m->man_number, SN_SIZE);
    copy(serial, m->serial, SN_SIZE);
    *pid = m->pid;
    return NONE;
}

int ingSetModuleIdentifier(const char *id, uint32_t slot, const char *model, const char *man_number, const char *serial, uint16_t pid)
{
    FIND(c, id);
    if (slot < 1 || slot > SLOTS)
        return PXI_MODULE_NOT_FOUND;
    Module *m = &c->modules[slot];
    m->present = 1;
    copy(m->model, model, SN_SIZE);
    copy(m->man_number, man_number, SN_SIZE);
    copy(m->serial, serial, SN_SIZE);
    m->pid = pid;
    return NONE;
}

int ingGetModuleAndSlotCount(const char *id, uint16_t *modules, uint16_t *slots)
{
    FIND(c, id);
    *modules = c->module_count;
    *slots = c->slot_count;
    return NONE;
}

int ingSetModuleAndSlotCount(const char *id, uint16_t modules, uint16_t slots)
{
    FIND(c, id);
    c->module_count = modules;
    c->slot_count = slots;
    return NONE;
}

/* ---- Registers, ADC, power ---- */

int ingWriteAddress(const char *id, uint32_t address, uint32_t data)
{
    FIND(c, id);
    if (address >= REGISTERS)
        return BAD_ADDRESS;
    c->registers[address] = data;
    return NONE;
}

int ingReadAddress(const char *id, uint32_t address, uint32_t *data)
{
    FIND(c, id);
    if (address >= REGISTERS)
        return BAD_ADDRESS;
    *data = c->registers[address];
    return NONE;
}

int ingGetADCValue(const char *id, uint32_t slot, uint32_t adc, double *value)
{
    FIND(c, id);
    if (adc < 1 || adc > sizeof adc_values / sizeof adc_values[0])
        return BAD_ADC;
    *value = adc_values[adc - 1];
    return NONE;
}

int ingGetPowerSupplyStatus(const char *id, uint32_t slot, uint32_t *status)
{
    FIND(c, id);
    *status = 0;
    return NONE;
}

/* ---- References ---- */

int ingSetExt10MHzRefInputState(const char *id, int enable) { FIND(c, id); c->ref10_in = enable; return NONE; }
int ingGetExt10MHzRefInputState(const char *id, int *enable) { FIND(c, id); *enable = c->ref10_in; return NONE; }
int ingSetExt10MHzRefOutputState(const char *id, int enable) { FIND(c, id); c->ref10_out = enable; return NONE; }
int ingGetExt10MHzRefOutputState(const char *id, int *enable) { FIND(c, id); *enable = c->ref10_out; return NONE; }
int ingSetExt100MHzRefOutputState(const char *id, int enable) { FIND(c, id); c->ref100_out = enable; return NONE; }
int ingGetExt100MHzRefOutputState(const char *id, int *enable) { FIND(c, id); *enable = c->ref100_out; return NONE; }
int ingSet10MHzRefDAC(const char *id, uint32_t dac, int save) { FIND(c, id); c->dac = dac; return NONE; }
int ingGet10MHzReferenceStatus(const char *id, uint32_t *status) { FIND(c, id); *status = (uint32_t)c->ref10_in; return NONE; }

/* ---- Identity ---- */

int ingGetChassisModelNumber(const char *id, char *s) { FIND(c, id); copy(s, c->model, SN_SIZE); return NONE; }
int ingSetChassisModelNumber(const char *id, const char *s) { FIND(c, id); copy(c->model, s, SN_SIZE); return NONE; }
int ingGetChassisSerialNumber(const char *id, char *s) { FIND(c, id); copy(s, c->serial, SN_SIZE); return NONE; }
int ingSetChassisSerialNumber(const char *id, const char *s) { FIND(c, id); copy(c->serial, s, SN_SIZE); return NONE; }
int ingGetInstrumentModelNumber(const char *id, char *s) { FIND(c, id); copy(s, c->inst_model, SN_SIZE); return NONE; }
int ingSetInstrumentModelNumber(const char *id, const char *s) { FIND(c, id); copy(c->inst_model, s, SN_SIZE); return NONE; }
int ingGetInstrumentSerialNumber(const char *id, char *s) { FIND(c, id); copy(s, c->inst_serial, SN_SIZE); return NONE; }
int ingSetInstrumentSerialNumber(const char *id, const char *s) { FIND(c, id); copy(c->inst_serial, s, SN_SIZE); return NONE; }
int ingSaveChassisIdentifiers(const char *id) { FIND(c, id); return NONE; }
int ingSetChassisIdentify(const char *id, int on) { FIND(c, id); c->identify = on; return NONE; }
int ingGetHardwareStatus(const char *id, uint64_t *status) { FIND(c, id); *status = 0; return NONE; }

/* ---- Firmware ---- */

int ingGetHardwareFWRevision(const char *id, uint32_t type, char *revision)
{
    FIND(c, id);
    snprintf(revision, 16, "1.2.%u", type);
    return NONE;
}

int ingGetFileFWRevision(const char *id, uint32_t type, char *revision)
{
    return ingGetHardwareFWRevision(id, type, revision);
}

int ingSetFWFileNames(const char *id, const char *fpga, const char *nios, const char *backup)
{
    FIND(c, id);
    copy(c->fw_names[0], fpga, NAME_SIZE);
    copy(c->fw_names[1], nios, NAME_SIZE);
    copy(c->fw_names[2], backup, NAME_SIZE);
    return NONE;
}

int ingGetFWFileNames(const char *id, char *fpga, char *nios, char *backup)
{
    FIND(c, id);
    copy(fpga, c->fw_names[0], NAME_SIZE);
    copy(nios, c->fw_names[1], NAME_SIZE);
    copy(backup, c->fw_names[2], NAME_SIZE);
    return NONE;
}

int ingReBootChassis(const char *id) { FIND(c, id); return NONE; }
int ingUpdateFW(const char *id) { FIND(c, id); return NONE; }
int ingForceUpdateFW(const char *id) { FIND(c, id); return NONE; }
int ingFWUpToDate(const char *id, int *up_to_date) { FIND(c, id); *up_to_date = 1; return NONE; }

/* ---- Licenses: the chassis flash ---- */

int ingStoreLicenseData(const char *id, const uint8_t *data, uint32_t length)
{
    FIND(c, id);
    char path[4200];
    license_path(c, path, sizeof path);
    FILE *f = fopen(path, "wb");
    if (!f)
        return WRITE_FAILURE;
    size_t written = fwrite(data, 1, length, f);
    return fclose(f) == 0 && written == length ? NONE : WRITE_FAILURE;
}

int ingGetLicenseData(const char *id, uint8_t *data, uint32_t *length)
{
    FIND(c, id);
    char path[4200];
    license_path(c, path, sizeof path);
    FILE *f = fopen(path, "rb");
    if (!f)
    {
        *length = 0; /* nothing stored yet */
        return NONE;
    }
    fseek(f, 0, SEEK_END);
    uint32_t size = (uint32_t)ftell(f);
    int error = NONE;
    if (size > *length)
        error = DATA_BUFFER_TOO_SMALL;
    else
    {
        fseek(f, 0, SEEK_SET);
        size = (uint32_t)fread(data, 1, size, f);
    }
    fclose(f);
    *length = size;
    return error;
}

/* ---- Triggers ---- */

int ingSetTrigger(const char *id, uint32_t external, uint32_t direction, uint32_t internal, int invert)
{
    FIND(c, id);
    if (external >= TRIGGERS)
        return TRIG_NOT_FOUND;
    c->trigger_direction[external] = direction;
    c->internal_trigger[external] = internal;
    c->trigger_invert[external] = invert;
    return NONE;
}

int ingGetTriggerSettings(const char *id, uint32_t external, uint32_t *direction, uint32_t *internal, int *invert)
{
    FIND(c, id);
    if (external >= TRIGGERS)
        return TRIG_NOT_FOUND;
    *direction = c->trigger_direction[external];
    *internal = c->internal_trigger[external];
    *invert = c->trigger_invert[external];
    return NONE;
}

int ingGetInternalTriggerStatus(const char *id, uint32_t *status) { FIND(c, id); *status = 0; return NONE; }

/* ---- Fans ---- */

int ingSetFanSpeed(const char *id, int auto_control, double speed)
{
    FIND(c, id);
    c->fan_auto = auto_control;
    c->fan_speed = speed;
    return NONE;
}

int ingGetFanSpeedSettings(const char *id, int *auto_control, double *speed)
{
    FIND(c, id);
    *auto_control = c->fan_auto;
    *speed = c->fan_speed;
    return NONE;
}

int ingGetFanSpeed(const char *id, uint32_t fan, double *speed)
{
    FIND(c, id);
    if (fan >= FANS)
        return BAD_DATA;
    *speed = c->fan_auto ? 50.0 : c->fan_speed;
    return NONE;
}

int ingGetFanCount(const char *id, uint32_t *count) { FIND(c, id); *count = FANS; return NONE; }
int ingSetFanPositionRegister(const char *id, uint32_t value) { FIND(c, id); c->fan_position = value; return NONE; }
int ingGetFanPositionRegister(const char *id, uint32_t *value) { FIND(c, id); *value = c->fan_position; return NONE; }

/* ---- Temperature log ---- */

int ingGetTempLog(const char *id, double *max_board, double *min_board, double *max_chassis, double *min_chassis)
{
    FIND(c, id);
    *max_board = c->temp_log[0]; *min_board = c->temp_log[1];
    *max_chassis = c->temp_log[2]; *min_chassis = c->temp_log[3];
    return NONE;
}

int ingResetTempLog(const char *id)
{
    FIND(c, id);
    c->temp_log[0] = c->temp_log[1] = adc_values[11]; /* the board temperature now */
    c->temp_log[2] = c->temp_log[3] = adc_values[10]; /* the chassis temperature now */
    return NONE;
}

/* ---- Capabilities (31) and identifiers (41) ---- */

int ingChassisFx(const char *id, int operation, uint8_t *data, uint32_t *count)
{
    FIND(c, id);
    Writer w = { data, *count, 0 };
    char text[64];

    if (operation == FX_GET_DEVICE_CAPABILITIES)
    {
        put_string(&w, "P600X");
        put_int(&w, 32); /* max license hash length */
        put_int(&w, 16); /* nonce length */
        uint64_t key = fnv1a(0xCBF29CE484222325ULL, c->id, strlen(c->id));
        snprintf(text, sizeof text, "P600X-PK-%016llX", (unsigned long long)fnv1a(key, c->serial, strlen(c->serial)));
        put_string(&w, text);
    }
    else if (operation == FX_GET_DEVICE_IDENTITY)
    {
        /* The session nonce comes first in the buffer: int16 length, then its bytes; -1 for none. */
        int16_t n = (int16_t)(data[0] | (data[1] << 8));
        if (n > 0 && (uint32_t)n + 2 > *count)
            return BAD_DATA;
        uint64_t key = fnv1a(0xCBF29CE484222325ULL, c->serial, strlen(c->serial));
        key = fnv1a(key, &n, sizeof n);
        key = fnv1a(key, data + 2, n > 0 ? (size_t)n : 0);
        snprintf(text, sizeof text, "%016llX", (unsigned long long)key);
        uint8_t pid[2] = { c->pid & 0xFF, (c->pid >> 8) & 0xFF };

        put_string(&w, c->model);
        put_string(&w, c->serial);
        put_string(&w, text);
        put_string(&w, "P600X");
        put_string(&w, "UniqueId");
        put_block(&w, c->id, (uint32_t)strlen(c->id));
        put_block(&w, pid, sizeof pid);
    }
    else
        return BAD_DATA;

    *count = w.used;
    return w.used > w.size ? DATA_BUFFER_TOO_SMALL : NONE;
}
