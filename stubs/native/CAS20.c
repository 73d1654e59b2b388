/*
 * Stand-in for CAS20.DLL, the native client library of the fax server, which this machine lacks.
 * The wrapper (TalriVia.CAS, CAS_DLL_LOADER) loads it through the kernel32 stand-in's LoadLibrary
 * ("CAS20.DLL" -> libCAS20.so) and binds the exports below by name.
 * Taglists are real: ordered tags, each holding a copy of its data. Tags between BEGIN_SECTION and
 * its END_SECTION form a section; CAS_GetTag sees only the tags outside sections, CAS_GetSection
 * returns a section as a taglist of its own. Tag names and data types come from CAS_RegisterTag
 * (plus the two section tags). The fax server behind CAS_Send/CAS_Read is replaced by a loopback:
 * what an instance sends, its CAS_Read hands back. CAS_GetExportTagListSize/CAS_ExportTagList read
 * a buffer in the layout of the wrapper's ExportBinaryTaglist.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define BEGIN_SECTION 279 /* CASTAG.BEGIN_SECTION */
#define END_SECTION   280 /* CASTAG.END_SECTION */
#define UNKNOWN_TAG   (-1)
#define TYPE_UNKNOWN  0
#define TYPE_INT      2
#define FIRST_REGISTERED_TAG 0x10000

#define EXPORT_SIGNATURE 0x5B5B4C54u
#define EXPORT_EOF       0x4C545D5Du

typedef struct {
	int id;
	int length;
	int has_data;
	int removed;      /* removed without compacting */
	unsigned serial;  /* identifies a BEGIN_SECTION for CAS_RemoveSection */
	unsigned char *data;
} TAG;

typedef struct TAGLIST {
	TAG *tags;
	int count, capacity;
	struct TAGLIST *parent;      /* a section: the list it was taken from */
	unsigned begin_serial;       /* and the serial of its BEGIN_SECTION there */
} TAGLIST;

typedef struct QUEUED {
	TAGLIST *tl;
	struct QUEUED *next;
} QUEUED;

typedef struct {
	QUEUED *head, *tail;
} INSTANCE;

typedef struct {
	char *name;
	int id;
	int type;
} REGISTERED;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static unsigned next_serial = 1;
static REGISTERED *registry;
static int registry_count, registry_capacity;
static int next_tag_id = FIRST_REGISTERED_TAG;

/* ---------------------------------------------------------------- tag registry */

static REGISTERED *find_id(int id)
{
	int i;
	for (i = 0; i < registry_count; i++)
		if (registry[i].id == id)
			return &registry[i];
	return NULL;
}

static REGISTERED *find_name(const char *name)
{
	int i;
	for (i = 0; i < registry_count; i++)
		if (strcmp(registry[i].name, name) == 0)
			return &registry[i];
	return NULL;
}

static int add_registered(const char *name, int id, int type)
{
	REGISTERED *r;
	if (registry_count == registry_capacity) {
		int cap = registry_capacity ? registry_capacity * 2 : 32;
		if ((r = realloc(registry, cap * sizeof *r)) == NULL)
			return UNKNOWN_TAG;
		registry = r;
		registry_capacity = cap;
	}
	r = &registry[registry_count];
	if ((r->name = strdup(name)) == NULL)
		return UNKNOWN_TAG;
	r->id = id;
	r->type = type;
	registry_count++;
	return id;
}

int CAS_RegisterTag(const char *name, int32_t type)
{
	REGISTERED *r;
	int id;
	if (!name || !*name)
		return UNKNOWN_TAG;
	pthread_mutex_lock(&lock);
	if ((r = find_name(name)) != NULL)
		id = r->id;
	else if ((id = add_registered(name, next_tag_id, type)) != UNKNOWN_TAG)
		next_tag_id++;
	pthread_mutex_unlock(&lock);
	return id;
}

int CAS_GetTagId(const char *name)
{
	REGISTERED *r;
	int id = UNKNOWN_TAG;
	if (!name)
		return id;
	pthread_mutex_lock(&lock);
	if ((r = find_name(name)) != NULL)
		id = r->id;
	pthread_mutex_unlock(&lock);
	return id;
}

/* the caller (the marshaller) frees the returned string; "" for an unknown tag */
char *CAS_GetTagName(int id)
{
	REGISTERED *r;
	char *name;
	pthread_mutex_lock(&lock);
	r = find_id(id);
	name = strdup(r ? r->name : "");
	pthread_mutex_unlock(&lock);
	return name;
}

int CAS_GetTagDataType(int id)
{
	REGISTERED *r;
	int type;
	pthread_mutex_lock(&lock);
	r = find_id(id);
	type = r ? r->type : TYPE_UNKNOWN;
	pthread_mutex_unlock(&lock);
	return type;
}

/* ---------------------------------------------------------------- taglists */

static TAGLIST *new_list(void)
{
	return calloc(1, sizeof(TAGLIST));
}

static int append(TAGLIST *tl, int id, int length, const void *data)
{
	TAG *t;
	if (tl->count == tl->capacity) {
		int cap = tl->capacity ? tl->capacity * 2 : 16;
		if ((t = realloc(tl->tags, cap * sizeof *t)) == NULL)
			return 0;
		tl->tags = t;
		tl->capacity = cap;
	}
	t = &tl->tags[tl->count];
	memset(t, 0, sizeof *t);
	t->id = id;
	t->has_data = data != NULL;
	t->length = data && length > 0 ? length : 0;
	if ((t->data = malloc(t->length ? t->length : 1)) == NULL)
		return 0;
	if (t->length)
		memcpy(t->data, data, t->length);
	pthread_mutex_lock(&lock);
	t->serial = next_serial++;
	pthread_mutex_unlock(&lock);
	tl->count++;
	return 1;
}

static void free_list(TAGLIST *tl)
{
	int i;
	for (i = 0; i < tl->count; i++)
		free(tl->tags[i].data);
	free(tl->tags);
	free(tl);
}

void *CAS_new(void)
{
	return new_list();
}

void CAS_delete(TAGLIST *tl)
{
	if (tl)
		free_list(tl);
}

int CAS_AddTag(TAGLIST *tl, int id, int length, const void *data)
{
	return tl && append(tl, id, length, data);
}

/* index in tl->tags of the matching END_SECTION of the BEGIN_SECTION at begin (count if none) */
static int section_end(const TAGLIST *tl, int begin)
{
	int i, depth = 0;
	for (i = begin; i < tl->count; i++) {
		const TAG *t = &tl->tags[i];
		if (t->removed)
			continue;
		if (t->id == BEGIN_SECTION)
			depth++;
		else if (t->id == END_SECTION && --depth == 0)
			return i;
	}
	return tl->count;
}

/* the index-th tag outside sections with this id (0 = any tag), or NULL */
static const TAG *find_tag(const TAGLIST *tl, int index, int id)
{
	int i;
	for (i = 0; tl && i < tl->count; i++) {
		const TAG *t = &tl->tags[i];
		if (t->removed || t->id == END_SECTION)
			continue;
		if (t->id == BEGIN_SECTION) {
			i = section_end(tl, i);
			continue;
		}
		if ((id == 0 || t->id == id) && index-- == 0)
			return t;
	}
	return NULL;
}

int CAS_GetTag(TAGLIST *tl, int index, int id, int *length, void **data)
{
	const TAG *t = find_tag(tl, index, id);
	*length = t ? t->length : 0;
	*data = t && t->has_data ? t->data : NULL;
	return t ? t->id : UNKNOWN_TAG;
}

/* the index-th section (outside sections) whose first tag has this id (0 = any section) */
TAGLIST *CAS_GetSection(TAGLIST *tl, int index, int id)
{
	TAGLIST *section;
	int i, j, end;
	for (i = 0; tl && i < tl->count; i++) {
		const TAG *t = &tl->tags[i], *first = NULL;
		if (t->removed || t->id != BEGIN_SECTION)
			continue;
		end = section_end(tl, i);
		for (j = i + 1; j < end && !first; j++)
			if (!tl->tags[j].removed)
				first = &tl->tags[j];
		if ((id == 0 || (first && first->id == id)) && index-- == 0) {
			if ((section = new_list()) == NULL)
				return NULL;
			for (j = i + 1; j < end; j++)
				if (!tl->tags[j].removed)
					append(section, tl->tags[j].id, tl->tags[j].length,
					       tl->tags[j].has_data ? tl->tags[j].data : NULL);
			section->parent = tl;
			section->begin_serial = t->serial;
			return section;
		}
		i = end;
	}
	return NULL;
}

/*
 * Removes the section from the list it was taken from: flags 0 erases its tags, flags 1 only marks
 * them removed (positions and data of the other tags stay). Returns the number of tags removed.
 */
int CAS_RemoveSection(TAGLIST *section, uint32_t flags)
{
	TAGLIST *tl;
	int i, j, end, n;
	if (!section || !(tl = section->parent))
		return 0;
	for (i = 0; i < tl->count; i++)
		if (!tl->tags[i].removed && tl->tags[i].serial == section->begin_serial)
			break;
	if (i == tl->count)
		return 0;
	end = section_end(tl, i);
	if (end == tl->count)
		end--;
	for (n = 0, j = i; j <= end; j++)
		if (!tl->tags[j].removed) {
			tl->tags[j].removed = 1;
			n++;
		}
	if ((flags & 1) == 0) {
		for (i = j = 0; i < tl->count; i++) {
			if (tl->tags[i].removed)
				free(tl->tags[i].data);
			else
				tl->tags[j++] = tl->tags[i];
		}
		tl->count = j;
	}
	section->parent = NULL;
	return n;
}

/* ---------------------------------------------------------------- tag handles */

typedef struct {
	int id;
	int length;
	int has_data;
	unsigned char data[];
} TAG_HANDLE;

TAG_HANDLE *CAS_GetTagHandle(TAGLIST *tl, int index, int id)
{
	const TAG *t = find_tag(tl, index, id);
	TAG_HANDLE *h;
	if (!t || (h = malloc(sizeof *h + t->length)) == NULL)
		return NULL;
	h->id = t->id;
	h->length = t->length;
	h->has_data = t->has_data;
	memcpy(h->data, t->data, t->length);
	return h;
}

int CAS_ReturnTagHandle(TAG_HANDLE *h)
{
	free(h);
	return h != NULL;
}

int CAS_TagIdFromHandle(TAG_HANDLE *h)
{
	return h ? h->id : UNKNOWN_TAG;
}

int CAS_DataLengthFromHandle(TAG_HANDLE *h)
{
	return h ? h->length : 0;
}

void *CAS_DataPtrFromHandle(TAG_HANDLE *h)
{
	return h && h->has_data ? h->data : NULL;
}

/* ---------------------------------------------------------------- debug dump */

static void dump(const TAGLIST *tl, int indent)
{
	int i, j;
	for (i = 0; i < tl->count; i++) {
		const TAG *t = &tl->tags[i];
		char *name;
		if (t->removed)
			continue;
		if (t->id == END_SECTION)
			indent--;
		name = CAS_GetTagName(t->id);
		fprintf(stderr, "%*s%s(%d)", indent * 3, "", name && *name ? name : "??", t->id);
		free(name);
		if (t->has_data && t->length) {
			fputs(" =", stderr);
			for (j = 0; j < t->length && j < 16; j++)
				fprintf(stderr, " %02X", t->data[j]);
		}
		fputc('\n', stderr);
		if (t->id == BEGIN_SECTION)
			indent++;
	}
}

/* writes the taglist to the debug output (stderr here) */
int CAS_DumpTagList(TAGLIST *tl, void *callback, void *app_ptr)
{
	(void)callback;
	(void)app_ptr;
	if (!tl)
		return 0;
	dump(tl, 0);
	return 1;
}

/* ---------------------------------------------------------------- startup and loopback server */

/* the section tags are known from the start */
void CAS_StartUp(void)
{
	pthread_mutex_lock(&lock);
	if (registry_count == 0) {
		add_registered("BEGIN_SECTION", BEGIN_SECTION, TYPE_INT);
		add_registered("END_SECTION", END_SECTION, TYPE_INT);
	}
	pthread_mutex_unlock(&lock);
}

void CAS_ShutDown(void)
{
}

void *CAS_Open(void)
{
	return calloc(1, sizeof(INSTANCE));
}

int CAS_Close(INSTANCE *instance)
{
	QUEUED *q;
	if (!instance)
		return -1;
	while ((q = instance->head) != NULL) {
		instance->head = q->next;
		CAS_delete(q->tl);
		free(q);
	}
	free(instance);
	return 0;
}

static TAGLIST *copy_list(const TAGLIST *tl)
{
	TAGLIST *c = new_list();
	int i;
	for (i = 0; c && i < tl->count; i++)
		if (!tl->tags[i].removed)
			append(c, tl->tags[i].id, tl->tags[i].length,
			       tl->tags[i].has_data ? tl->tags[i].data : NULL);
	return c;
}

/* queues a copy of the taglist for CAS_Read and returns another copy as the reply */
TAGLIST *CAS_Send(INSTANCE *instance, TAGLIST *tl)
{
	QUEUED *q;
	if (!instance || !tl || (q = calloc(1, sizeof *q)) == NULL)
		return NULL;
	if ((q->tl = copy_list(tl)) == NULL) {
		free(q);
		return NULL;
	}
	if (instance->tail)
		instance->tail->next = q;
	else
		instance->head = q;
	instance->tail = q;
	return copy_list(tl);
}

/* the oldest taglist sent and not yet read, or NULL (the wrapper passes no taglist to fill) */
TAGLIST *CAS_Read(INSTANCE *instance, TAGLIST *tl)
{
	QUEUED *q;
	TAGLIST *read;
	(void)tl;
	if (!instance || (q = instance->head) == NULL)
		return NULL;
	if ((instance->head = q->next) == NULL)
		instance->tail = NULL;
	read = q->tl;
	free(q);
	return read;
}

/* ---------------------------------------------------------------- binary taglist buffers */

static uint32_t read_u32(const unsigned char *p)
{
	uint32_t v;
	memcpy(&v, p, 4);
	return v;
}

/* total size of the exported taglist at buffer (signature to end mark), limited to max; 0 if none */
static int32_t export_size(const unsigned char *buffer, int64_t max)
{
	uint32_t version;
	int64_t pos = 8;
	int32_t length;
	if (!buffer || max < 12 || read_u32(buffer) != EXPORT_SIGNATURE)
		return 0;
	version = read_u32(buffer + 4);
	if (version < 1 || version > 10)
		return 0;
	while (pos + 4 <= max) {
		if (read_u32(buffer + pos) == EXPORT_EOF)
			return (int32_t)(pos + 4);
		if (pos + 8 > max)
			break;
		length = (int32_t)read_u32(buffer + pos + 4);
		if (length < 0)
			break;
		pos += 8 + length;
	}
	return 0;
}

int CAS_GetExportTagListSize(const unsigned char *buffer)
{
	return export_size(buffer, 0x7FFFFFFF);
}

/* a new taglist from the exported taglist in buffer, or NULL */
TAGLIST *CAS_ExportTagList(const unsigned char *buffer, int32_t size)
{
	TAGLIST *tl;
	int32_t pos = 8, length, total = export_size(buffer, size);
	if (total == 0 || (tl = new_list()) == NULL)
		return NULL;
	while (pos < total - 4) {
		length = (int32_t)read_u32(buffer + pos + 4);
		append(tl, (int32_t)read_u32(buffer + pos), length, length ? buffer + pos + 8 : NULL);
		pos += 8 + length;
	}
	return tl;
}
