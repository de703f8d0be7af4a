/* Stand-in for the Microsoft C/C++ runtime that Module1 imports as "crt": only the entry points
   Module1 calls. The build renames each function to the entry point Module1 gives it (#735 for
   crt_new and so on, see Nautilus.CCPLib/CCPLib.csproj). Memory comes from malloc and free; a wide
   string keeps its 16-bit characters on the heap, within the 28 bytes of Module1's std.n. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct
{
	uint16_t *data;
	uint32_t length;
} wide_string;

void *crt_new(uint32_t size) { return malloc(size); }

void crt_delete(void *memory) { free(memory); }

void crt_free(void *memory) { free(memory); }

/* Shuts the runtime down without ending the process: what it buffered is written out. */
void _cexit(void) { fflush(NULL); }

static wide_string *string_set(wide_string *target, const uint16_t *text, uint32_t length)
{
	uint16_t *data = malloc((length + 1) * sizeof(uint16_t));
	memcpy(data, text, length * sizeof(uint16_t));
	data[length] = 0;
	target->data = data;
	target->length = length;
	return target;
}

wide_string *string_construct(wide_string *target)
{
	static const uint16_t empty[1] = { 0 };
	return string_set(target, empty, 0);
}

wide_string *string_construct_text(wide_string *target, const uint16_t *text)
{
	uint32_t length = 0;
	while (text[length] != 0)
		length++;
	return string_set(target, text, length);
}

void string_destroy(wide_string *target)
{
	free(target->data);
	target->data = NULL;
	target->length = 0;
}

wide_string *string_assign(wide_string *target, const wide_string *source)
{
	uint16_t *old = target->data;
	if (target != source)
	{
		string_set(target, source->data, source->length);
		free(old);
	}
	return target;
}

uint16_t *string_data(wide_string *target) { return target->data; }
