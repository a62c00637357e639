/* Stand-in for the two INI calls of Windows' kernel32 that Options P/Invokes: not Windows.
   Built by the build as libkernel32.so beside each assembly; Mono finds DllImport("kernel32") there.
   The file stays at the path given: "[section]" headers and "key=value" lines, names matched without
   regard to case. A key is updated in place or added at the end of its section; a missing section is
   added at the end of the file. The default is returned when the file, section or key is missing. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* The file's lines, without their line ends; NULL when it can't be read. */
static char **read_lines(const char *path, int *count)
{
    FILE *file = fopen(path, "rb");
    if (!file)
        return NULL;
    char **lines = NULL, buffer[4096];
    *count = 0;
    while (fgets(buffer, sizeof buffer, file)) {
        buffer[strcspn(buffer, "\r\n")] = 0;
        lines = realloc(lines, (*count + 1) * sizeof *lines);
        lines[(*count)++] = strdup(buffer);
    }
    fclose(file);
    return lines;
}

static const char *skip_spaces(const char *text)
{
    while (*text == ' ' || *text == '\t')
        text++;
    return text;
}

/* Whether the line heads a section, and whether it is this one. */
static int is_section(const char *line, const char *section)
{
    line = skip_spaces(line);
    if (*line != '[')
        return 0;
    size_t length = strlen(section);
    return (!strncasecmp(line + 1, section, length) && line[1 + length] == ']') ? 2 : 1;
}

/* The value of the line when it sets this key, else NULL. */
static const char *key_value(const char *line, const char *key)
{
    line = skip_spaces(line);
    size_t length = strlen(key);
    if (strncasecmp(line, key, length))
        return NULL;
    line = skip_spaces(line + length);
    return *line == '=' ? skip_spaces(line + 1) : NULL;
}

/* The index of the key's line in the section (or -1), and in *end the line after the section's last
   line (-1 when the file has no such section). */
static int find(char **lines, int count, const char *section, const char *key, int *end)
{
    int in_section = 0, found = -1;
    *end = -1;
    for (int i = 0; i < count; i++) {
        int heading = is_section(lines[i], section);
        if (heading) {
            in_section = heading == 2;
            if (in_section)
                *end = i + 1;
            continue;
        }
        if (!in_section)
            continue;
        if (*skip_spaces(lines[i]))
            *end = i + 1;
        if (found < 0 && key_value(lines[i], key))
            found = i;
    }
    return found;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    int count = 0, end;
    char **lines = read_lines(path, &count);
    int found = find(lines, count, section, key, &end);
    FILE *file = fopen(path, "wb");
    for (int i = 0; file && i < count; i++) {
        if (i == end && found < 0)
            fprintf(file, "%s=%s\n", key, value);
        if (i == found)
            fprintf(file, "%s=%s\n", key, value);
        else
            fprintf(file, "%s\n", lines[i]);
    }
    if (file && end < 0)
        fprintf(file, "[%s]\n%s=%s\n", section, key, value);
    else if (file && end == count && found < 0)
        fprintf(file, "%s=%s\n", key, value);
    for (int i = 0; i < count; i++)
        free(lines[i]);
    free(lines);
    return file && !fclose(file);
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *returned, int size, const char *path)
{
    int count = 0, end;
    char **lines = read_lines(path, &count);
    int found = lines ? find(lines, count, section, key, &end) : -1;
    const char *value = found >= 0 ? key_value(lines[found], key) : def ? def : "";
    int length = 0;
    if (size > 0) {
        length = (int)strlen(value);
        if (length > size - 1)
            length = size - 1;
        memcpy(returned, value, length);
        returned[length] = 0;
    }
    for (int i = 0; i < count; i++)
        free(lines[i]);
    free(lines);
    return length;
}
