/*
 * Stand-in of PaymentKit's native plugin (Android's libUnityPaymentKit and the plugin that an iOS
 * build links into the app), not the real one: it reaches no store and no network. Inside it stand
 * the app store (billing) and the GACCT server, both kept in memory. It answers through the player's
 * UnitySendMessage, which the Unity stand-in sets when it loads this library; containers are laid
 * out as brameren.Payment.Allocator reads them, and the message is the container's address in hex.
 * The store answers unpaid: only a test's own call to PaymentKit_stubSetPaid makes it pay.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define COUNT(a) (sizeof (a) / sizeof *(a))

/* set by the player when it loads this plugin */
void (*UnitySendMessage)(const char *gameObjectName, const char *methodName, const char *message);

static char listener[256];

static void
send(const char *method, const char *message)
{
    UnitySendMessage(listener, method, message);
}

/* ---- containers ---- */

typedef struct {
    void **dataBlock;
    unsigned headerSize, metaSize, contentSize, contentCount, dataBlockCount;
    char reserved[4];
} Header;

/* the strings that the next container lists in its dataBlock */
static void **strings;
static unsigned stringCount;

/* a copy of s that the next container owns (Allocator frees it) */
static char *
keep(const char *s)
{
    if (!s) {
        return NULL;
    }
    strings = realloc(strings, (stringCount + 1) * sizeof *strings);
    return strings[stringCount++] = strdup(s);
}

/* sends one block: the header, the meta, then count contents of contentSize bytes each */
static void
sendContainer(const char *method, const void *meta, unsigned metaSize,
              const void *contents, unsigned contentSize, unsigned count)
{
    Header header = { strings, sizeof header, metaSize, contentSize, count, stringCount, { 0 } };
    char *block = malloc(sizeof header + metaSize + (size_t)contentSize * count);
    char address[32];

    memcpy(block, &header, sizeof header);
    memcpy(block + sizeof header, meta, metaSize);
    if (count) {
        memcpy(block + sizeof header + metaSize, contents, (size_t)contentSize * count);
    }
    strings = NULL;
    stringCount = 0;
    snprintf(address, sizeof address, "%llx", (unsigned long long)(uintptr_t)block);
    send(method, address);
}

/* ---- the store ---- */

typedef struct { char reserved[8]; } MetaProduct;
typedef struct { char *id, *localizedTitle, *localizedDescription, *localizedPrice, *currency; double price; } Product;
typedef struct { char *iOSStoreReceipt; int iOSDeprecatedReceipt; char reserved[4]; } MetaPurchase;
typedef struct { char *orderId, *productId, *data, *androidSignature; } Purchase;

typedef struct { const char *id, *title, *description; double price; const char *currency; } Item;

static const Item catalogue[] = {
    { "coin_100", "100 Coins", "A bag of 100 coins", 120, "JPY" },
    { "coin_500", "500 Coins", "A chest of 500 coins", 480, "JPY" },
    { "no_ads", "No Ads", "Plays without ads", 2.99, "USD" },
};

typedef struct { char orderId[32], productId[64], data[192]; int finished; } Order;

static Order *orders;
static int orderCount;
static int setUp;
static int paid;

static const Item *
findItem(const char *id)
{
    for (size_t i = 0; i < COUNT(catalogue); ++i) {
        if (strcmp(catalogue[i].id, id) == 0) {
            return &catalogue[i];
        }
    }
    return NULL;
}

/* answers the order `only`, or without it every unfinished order, in one container */
static void
sendPurchases(const Order *only)
{
    MetaPurchase meta = { 0 };
    Purchase purchases[orderCount + 1];
    unsigned count = 0;

    for (int i = 0; i < orderCount; ++i) {
        if (only ? &orders[i] == only : !orders[i].finished) {
            purchases[count++] = (Purchase){ keep(orders[i].orderId), keep(orders[i].productId),
                                             keep(orders[i].data), NULL };
        }
    }
    if (count) {
        sendContainer("__PaymentKit__OnPurchaseSucceeded", &meta, sizeof meta, purchases, sizeof *purchases, count);
    }
}

static void
setup(const char *key, const char *failure)
{
    setUp = key && *key;
    if (setUp) {
        send("__PaymentKit__OnSetupSucceeded", "store ready");
    } else {
        send("__PaymentKit__OnSetupFailed", failure);
    }
}

/* Tests only: makes the store pay (1) or answer unpaid (0). No start, argument or setting calls it. */
void
PaymentKit_stubSetPaid(int pays)
{
    paid = pays;
}

void
PaymentKit_setEventListenerName(const char *name)
{
    snprintf(listener, sizeof listener, "%s", name);
}

void
PaymentKit_initAndroid(const char *publicKey)
{
    setup(publicKey, "public key is empty");
}

void
PaymentKit_initAndroidWithResourceId(const char *resourceId)
{
    setup(resourceId, "resource id is empty");
}

void
PaymentKit_initIOS(void)
{
    setup("app store", NULL);
}

void
PaymentKit_requestProductDetails(const char **productIds, int length)
{
    MetaProduct meta = { { 0 } };
    Product products[length + 1];
    unsigned count = 0;
    char unknown[1024] = "unknown product ids:";

    if (!setUp) {
        send("__PaymentKit__OnSetupFailed", "not set up");
        return;
    }
    for (int i = 0; i < length; ++i) {
        const Item *item = findItem(productIds[i]);
        char price[64];

        if (!item) {
            size_t used = strlen(unknown);
            snprintf(unknown + used, sizeof unknown - used, " %s", productIds[i]);
            continue;
        }
        snprintf(price, sizeof price, "%g %s", item->price, item->currency);
        products[count++] = (Product){ keep(item->id), keep(item->title), keep(item->description),
                                       keep(price), keep(item->currency), item->price };
    }
    if (count) {
        sendContainer("__PaymentKit__OnUpdateProductDetails", &meta, sizeof meta, products, sizeof *products, count);
    } else {
        send("__PaymentKit__OnQueryInventoryFailed", unknown);
    }
}

void
PaymentKit_startPayment(const char *productId)
{
    Order *order;

    if (!setUp) {
        send("__PaymentKit__OnPurchaseFailed", "not set up");
        return;
    }
    if (!findItem(productId)) {
        send("__PaymentKit__OnQueryInventoryFailed", productId);
        return;
    }
    for (int i = 0; i < orderCount; ++i) {
        if (!orders[i].finished && strcmp(orders[i].productId, productId) == 0) {
            send("__PaymentKit__OnPurchaseAlreadyOwned", productId);
            return;
        }
    }
    if (!paid) {
        send("__PaymentKit__OnPurchaseCanceled", "canceled");
        return;
    }
    orders = realloc(orders, (orderCount + 1) * sizeof *orders);
    order = &orders[orderCount++];
    order->finished = 0;
    snprintf(order->orderId, sizeof order->orderId, "GPA.%04d", orderCount);
    snprintf(order->productId, sizeof order->productId, "%s", productId);
    snprintf(order->data, sizeof order->data, "{\"orderId\":\"%s\",\"productId\":\"%s\",\"purchaseTime\":%lld}",
             order->orderId, productId, (long long)time(NULL) * 1000);
    sendPurchases(order);
}

void
PaymentKit_resumePayment(void)
{
    sendPurchases(NULL);
}

void
PaymentKit_finishedPaymentTransaction(const char *orderId)
{
    for (int i = 0; i < orderCount; ++i) {
        if (!orders[i].finished && strcmp(orders[i].orderId, orderId) == 0) {
            orders[i].finished = 1;
            send("__PaymentKit__OnPurchaseFinished", "success");
            return;
        }
    }
    send("__PaymentKit__OnPurchaseFinished", "failure");
}

/* ---- the GACCT server: answered here, the url is not contacted ---- */

typedef struct { char *reasons; int statusCode; int isError; } GACCTError;
typedef struct { GACCTError error; } MetaAge;
typedef struct { char reserved[8]; } Age;
typedef struct { int age; char reserved[4]; GACCTError error; } MetaChargeLimit;
typedef struct { double price; int active; char reserved[4]; } ChargeLimit;
typedef struct { int CurrentFreeCoin, CurrentPaidCoin, AdditionalFreeCoin, AdditionalPaidCoin; GACCTError error; } MetaVerify;
typedef struct { char *orderId, *productId; } Verify;

typedef struct { char *token; int year, month, day; double verified; int paidCoins; } User;

static char userAgent[256];
static User *users;
static int userCount;
static char **verifiedOrders;
static int verifiedCount;

static GACCTError
status(int statusCode, const char *reasons)
{
    return (GACCTError){ keep(reasons), statusCode, statusCode != 200 };
}

/* the token's user, or NULL when the request can't go through; *error tells which */
static User *
findUser(const char *token, GACCTError *error)
{
    if (!*userAgent) {
        *error = status(400, "no user agent");
        return NULL;
    }
    if (!token || !*token) {
        *error = status(401, "invalid token");
        return NULL;
    }
    *error = status(200, NULL);
    for (int i = 0; i < userCount; ++i) {
        if (strcmp(users[i].token, token) == 0) {
            return &users[i];
        }
    }
    users = realloc(users, (userCount + 1) * sizeof *users);
    users[userCount] = (User){ strdup(token), 0, 0, 0, 0, 0 };
    return &users[userCount++];
}

/* records the order as verified: 1 the first time, 0 when it was verified before */
static int
verifyOnce(const char *orderId)
{
    for (int i = 0; i < verifiedCount; ++i) {
        if (strcmp(verifiedOrders[i], orderId) == 0) {
            return 0;
        }
    }
    verifiedOrders = realloc(verifiedOrders, (verifiedCount + 1) * sizeof *verifiedOrders);
    verifiedOrders[verifiedCount++] = strdup(orderId);
    return 1;
}

void
GACCT_setUserAgent(const char *ua)
{
    snprintf(userAgent, sizeof userAgent, "%s", ua ? ua : "");
}

void
GACCT_sendAge(const char *url, const char *token, int year, int month, int day)
{
    MetaAge meta;
    User *user = findUser(token, &meta.error);
    struct tm date = { .tm_year = year - 1900, .tm_mon = month - 1, .tm_mday = day, .tm_isdst = -1 };
    time_t midnight = mktime(&date);

    if (user && (year < 1 || date.tm_year != year - 1900 || date.tm_mon != month - 1 || date.tm_mday != day
                 || midnight > time(NULL))) {
        meta.error = status(400, "invalid birthday");
    } else if (user) {
        user->year = year;
        user->month = month;
        user->day = day;
    }
    sendContainer("__GACCT__OnAgeResponse", &meta, sizeof meta, NULL, sizeof(Age), 0);
}

void
GACCT_sendChargeLimit(const char *url, const char *token, const char *currency, const double *prices, int count)
{
    MetaChargeLimit meta = { 0 };
    User *user = findUser(token, &meta.error);
    ChargeLimit limits[count + 1];
    int n = 0;

    if (user && !user->year) {
        meta.error = status(400, "age not registered");
    } else if (user) {
        time_t now = time(NULL);
        struct tm *today = localtime(&now);
        double limit;

        meta.age = today->tm_year + 1900 - user->year
                   - (today->tm_mon + 1 < user->month || (today->tm_mon + 1 == user->month && today->tm_mday < user->day));
        limit = meta.age < 16 ? 5000 : meta.age < 20 ? 10000 : -1;
        for (; n < count; ++n) {
            limits[n] = (ChargeLimit){ prices[n], limit < 0 || user->verified + prices[n] <= limit, { 0 } };
        }
    }
    sendContainer("__GACCT__OnChargeLimitResponse", &meta, sizeof meta, limits, sizeof *limits, n);
}

void
GACCT_sendVerify(const char *url, const char *token, const MetaPurchase *purchaseMeta,
                 const Purchase *purchases, int purchaseCount, const Product *products, int productCount)
{
    MetaVerify meta = { 0 };
    User *user = findUser(token, &meta.error);
    Verify verified[purchaseCount + 1];
    int n = 0;

    for (int i = 0; user && i < purchaseCount; ++i) {
        const Product *product = NULL;

        for (int j = 0; j < productCount; ++j) {
            if (strcmp(products[j].id, purchases[i].productId) == 0) {
                product = &products[j];
            }
        }
        if (product && verifyOnce(purchases[i].orderId)) {
            verified[n++] = (Verify){ keep(purchases[i].orderId), keep(purchases[i].productId) };
            user->verified += product->price;
            meta.AdditionalPaidCoin += (int)product->price;
        }
    }
    if (user) {
        user->paidCoins += meta.AdditionalPaidCoin;
        meta.CurrentPaidCoin = user->paidCoins;
    }
    sendContainer("__GACCT__OnVerifyResponse", &meta, sizeof meta, verified, sizeof *verified, n);
}
