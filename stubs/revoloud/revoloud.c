/*
 * Stand-in for the native Revoloud loudness library (revoloud.dll), called through
 * RevoloudWrapper/src/RevoLoud.cs (cdecl). Built with gcc into librevoloud.so; Mono maps
 * "revoloud.dll" onto it through RevoloudWrapper.dll.config. Its own simple rules, not the
 * vendor's algorithm.
 *
 * Conventions (callers follow these):
 * - range: int[4] band flags 0/1 {low 200-920 Hz, middle 920-2300, high 2300-6400,
 *   wideband 200-6400}; at least one set.
 * - cells / test signal ids: 0..11, id = level*4 + band, level 0 loud (G80), 1 medium (G65),
 *   2 quiet (G50); i.e. rows loud/medium/quiet x columns low/middle/high/wideband.
 * - history: ids_data / resp_data hold one entry per answer given so far, oldest first;
 *   ids_size / resp_size are int[2] {rows, columns}, N = rows*columns, equal for both
 *   (N = 0 at the start; the data pointers may then be NULL). Answers are 0..50 in steps of 5
 *   (0 nothing heard ... 50 extremely loud).
 * - a cell is finished after ANSWERS_PER_CELL (3) answers; progress = answers counted towards
 *   the selected cells / (3 x selected cells), 0..1; when all are finished: id -1, progress 1.
 * - colorCodes, finishedFlag, sensitivityScores: int[12] each, sized by the caller.
 *   Colour 0 no data, 1 much softer, 2 slightly softer, 3 normal, 4 slightly louder,
 *   5 much louder, 6 extremely loud (also after any answer of 50). Sensitivity score =
 *   rounded mean answer minus the normal answer of the level (35 loud, 25 medium, 15 quiet);
 *   0 for cells without data. Cells of unselected bands stay 0.
 * - result codes: see below. On a failure the out values are still written (next id -1,
 *   progress 0, cells 0).
 */
#define REVOLOUD_CONTINUE 0          /* get_next_testsignal: next id given, go on */
#define REVOLOUD_DONE 1              /* get_next_testsignal: all selected cells finished */
#define REVOLOUD_OK 0                /* evaluate_LVM */
#define REVOLOUD_LICENCE_REFUSED -1  /* activate_licence, always */
#define REVOLOUD_INVALID_INPUT -2    /* any NULL, size, id, answer or range fault */

#define BANDS 4
#define CELLS 12
#define ANSWERS_PER_CELL 3

static const int normal_answer[3] = { 35, 25, 15 };

int revoloud_activate_licence(const char *serial, const char *integratorKey, const char *customerKey)
{
    (void)serial; (void)integratorKey; (void)customerKey;
    return REVOLOUD_LICENCE_REFUSED;
}

/* Checks the history and range; counts, sums and maximum of the answers per cell. Returns N or -1. */
static int read_history(const int *ids_data, const int *ids_size, const int *resp_data, const int *resp_size,
                        const int *range, int count[CELLS], int sum[CELLS], int top[CELLS], int *last_id)
{
    int n, i, any = 0;
    if (!ids_size || !resp_size || !range) return -1;
    if (ids_size[0] < 0 || ids_size[1] < 0 || resp_size[0] < 0 || resp_size[1] < 0) return -1;
    n = ids_size[0] * ids_size[1];
    if (n != resp_size[0] * resp_size[1] || (n > 0 && (!ids_data || !resp_data))) return -1;
    for (i = 0; i < BANDS; i++) {
        if (range[i] != 0 && range[i] != 1) return -1;
        any |= range[i];
    }
    if (!any) return -1;
    for (i = 0; i < CELLS; i++) count[i] = sum[i] = top[i] = 0;
    *last_id = -1;
    for (i = 0; i < n; i++) {
        int id = ids_data[i], r = resp_data[i];
        if (id < 0 || id >= CELLS || r < 0 || r > 50 || r % 5 != 0) return -1;
        count[id]++;
        sum[id] += r;
        if (r > top[id]) top[id] = r;
        *last_id = id;
    }
    return n;
}

int revoloud_get_next_testsignal(const int *ids_data, const int *ids_size, const int *resp_data, const int *resp_size,
                                 int seed, const int *range, int *nextTestsignalID, double *progress)
{
    int count[CELLS], sum[CELLS], top[CELLS], open[CELLS], n_open = 0, done = 0, selected = 0, last, cell, n;
    unsigned int x;
    if (!nextTestsignalID || !progress) return REVOLOUD_INVALID_INPUT;
    *nextTestsignalID = -1;
    *progress = 0.0;
    n = read_history(ids_data, ids_size, resp_data, resp_size, range, count, sum, top, &last);
    if (n < 0) return REVOLOUD_INVALID_INPUT;
    for (cell = 0; cell < CELLS; cell++) {
        if (!range[cell % BANDS]) continue;
        selected++;
        done += count[cell] < ANSWERS_PER_CELL ? count[cell] : ANSWERS_PER_CELL;
        if (count[cell] < ANSWERS_PER_CELL) open[n_open++] = cell;
    }
    *progress = (double)done / (ANSWERS_PER_CELL * selected);
    if (n_open == 0) return REVOLOUD_DONE;
    /* xorshift32 from the seed and the number of answers so far: same history, same choice */
    x = (unsigned int)seed * 2654435761u ^ (unsigned int)(n + 1) * 40503u;
    if (x == 0) x = 0x9e3779b9u;
    x ^= x << 13; x ^= x >> 17; x ^= x << 5;
    x ^= x << 13; x ^= x >> 17; x ^= x << 5;
    cell = x % n_open;
    if (open[cell] == last && n_open > 1) cell = (cell + 1) % n_open; /* no signal twice in a row */
    *nextTestsignalID = open[cell];
    return REVOLOUD_CONTINUE;
}

int revoloud_evaluate_LVM(const int *ids_data, const int *ids_size, const int *resp_data, const int *resp_size,
                          const int *range, int *colorCodes, int *finishedFlag, int *sensitivityScores)
{
    int count[CELLS], sum[CELLS], top[CELLS], last, cell, ok;
    if (!colorCodes || !finishedFlag || !sensitivityScores) return REVOLOUD_INVALID_INPUT;
    ok = read_history(ids_data, ids_size, resp_data, resp_size, range, count, sum, top, &last) >= 0;
    for (cell = 0; cell < CELLS; cell++) {
        int mean, d, c;
        colorCodes[cell] = finishedFlag[cell] = sensitivityScores[cell] = 0;
        if (!ok || !range[cell % BANDS] || count[cell] == 0) continue;
        mean = (2 * sum[cell] + count[cell]) / (2 * count[cell]);
        d = mean - normal_answer[cell / BANDS];
        if (top[cell] == 50 || d >= 15) c = 6;
        else if (d >= 10) c = 5;
        else if (d >= 4) c = 4;
        else if (d > -4) c = 3;
        else if (d > -10) c = 2;
        else c = 1;
        colorCodes[cell] = c;
        finishedFlag[cell] = count[cell] >= ANSWERS_PER_CELL;
        sensitivityScores[cell] = d;
    }
    return ok ? REVOLOUD_OK : REVOLOUD_INVALID_INPUT;
}
