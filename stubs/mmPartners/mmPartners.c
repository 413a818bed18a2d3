/*
 * Stand-in for the partner's licence library mmPartners.dll that MMEDICA loads beside its exe.
 * It is a licence service, so it always refuses: CheckLicense grants no licence and CreateRole
 * creates no role. Built with gcc into an ELF shared object named mmPartners.dll.
 */
#include <stddef.h>
#include <stdint.h>

/* Laid out as MMEDICA's TServiceData (Pack 1): three char pointers in this order. */
typedef struct __attribute__((packed)) {
    const char *DBAlias;
    const char *LicKey;
    const char *Pass;
} TServiceData;

/* No licence for any alias, login or module: status 0 with licence number 0. */
uint8_t CheckLicense(const char *alias, const char *login, const char *password, const char *module, int32_t *number)
{
    (void)alias;
    (void)login;
    (void)password;
    (void)module;
    if (number) *number = 0;
    return 0;
}

/* Refuses: 1 when the service data is incomplete, 2 when the licence is not accepted. No login. */
uint8_t CreateRole(TServiceData *data, char **login)
{
    if (login) *login = NULL;
    if (!data || !data->DBAlias || !data->LicKey || !data->LicKey[0] || !data->Pass)
        return 1;
    return 2;
}
