/*
 * Stand-in for Windows' msacm32.dll (the Audio Compression Manager) and its MP3 codec,
 * for NAudio's Mp3FileReader on Linux. It decodes MPEG audio with Debian's libmpg123 into
 * 16-bit PCM at the MP3's own rate and channel count. Only the acm* calls NAudio makes on
 * that path are exported; a PCM to PCM stream of one same format is a plain copy.
 * Formats and headers follow the Windows layouts as NAudio marshals them on 64-bit.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <mpg123.h>

#define MMSYSERR_NOERROR 0
#define MMSYSERR_INVALHANDLE 5
#define MMSYSERR_NOMEM 7
#define MMSYSERR_INVALFLAG 10
#define MMSYSERR_INVALPARAM 11
#define ACMERR_NOTPOSSIBLE 512
#define ACMERR_UNPREPARED 514

#define WAVE_FORMAT_PCM 1
#define WAVE_FORMAT_MPEGLAYER3 0x55

#define ACM_FORMATSUGGESTF_WFORMATTAG 0x00010000
#define ACM_FORMATSUGGESTF_NCHANNELS 0x00020000
#define ACM_FORMATSUGGESTF_NSAMPLESPERSEC 0x00040000
#define ACM_FORMATSUGGESTF_WBITSPERSAMPLE 0x00080000
#define ACM_STREAMOPENF_QUERY 0x00000001
#define ACM_STREAMSIZEF_DESTINATION 0x00000001
#define ACM_STREAMCONVERTF_START 0x00000010
#define ACMSTREAMHEADER_STATUSF_DONE 0x00010000
#define ACMSTREAMHEADER_STATUSF_PREPARED 0x00020000
#define ACMSTREAMHEADER_STATUSF_INQUEUE 0x00100000

#pragma pack(push, 1)
typedef struct {
    uint16_t wFormatTag;
    uint16_t nChannels;
    uint32_t nSamplesPerSec;
    uint32_t nAvgBytesPerSec;
    uint16_t nBlockAlign;
    uint16_t wBitsPerSample;
    uint16_t cbSize;
} WAVEFORMATEX;
#pragma pack(pop)

/* ACMSTREAMHEADER with natural alignment (pointers are 8 bytes); only the head is used. */
typedef struct {
    uint32_t cbStruct;
    uint32_t fdwStatus;
    uintptr_t dwUser;
    uint8_t *pbSrc;
    uint32_t cbSrcLength;
    uint32_t cbSrcLengthUsed;
    uintptr_t dwSrcUser;
    uint8_t *pbDst;
    uint32_t cbDstLength;
    uint32_t cbDstLengthUsed;
    uintptr_t dwDstUser;
} ACMSTREAMHEADER;

typedef struct {
    mpg123_handle *mh; /* NULL for a PCM copy stream */
    long rate;
    int channels;
    uint8_t *pending; /* decoded PCM not yet handed out */
    size_t pending_len, pending_cap;
} Stream;

static int is_pcm16(const WAVEFORMATEX *f)
{
    return f->wFormatTag == WAVE_FORMAT_PCM && f->wBitsPerSample == 16;
}

static int same_pcm(const WAVEFORMATEX *a, const WAVEFORMATEX *b)
{
    return a->wFormatTag == WAVE_FORMAT_PCM && b->wFormatTag == WAVE_FORMAT_PCM
        && a->nChannels == b->nChannels && a->nSamplesPerSec == b->nSamplesPerSec
        && a->wBitsPerSample == b->wBitsPerSample;
}

static int mp3_to_pcm(const WAVEFORMATEX *src, const WAVEFORMATEX *dst)
{
    return src->wFormatTag == WAVE_FORMAT_MPEGLAYER3 && is_pcm16(dst)
        && src->nChannels == dst->nChannels && src->nSamplesPerSec == dst->nSamplesPerSec
        && (src->nChannels == 1 || src->nChannels == 2);
}

static int open_feed(Stream *s)
{
    s->pending_len = 0;
    return mpg123_open_feed(s->mh) == MPG123_OK ? MMSYSERR_NOERROR : ACMERR_NOTPOSSIBLE;
}

int acmFormatSuggest(void *had, const WAVEFORMATEX *src, WAVEFORMATEX *dst, uint32_t cbDst, uint32_t flags)
{
    WAVEFORMATEX out;
    if (!src || !dst || cbDst < 16)
        return MMSYSERR_INVALPARAM;
    if (src->wFormatTag != WAVE_FORMAT_MPEGLAYER3 && src->wFormatTag != WAVE_FORMAT_PCM)
        return ACMERR_NOTPOSSIBLE;
    out.wFormatTag = WAVE_FORMAT_PCM;
    out.nChannels = src->nChannels;
    out.nSamplesPerSec = src->nSamplesPerSec;
    out.wBitsPerSample = src->wFormatTag == WAVE_FORMAT_PCM ? src->wBitsPerSample : 16;
    out.nBlockAlign = out.nChannels * out.wBitsPerSample / 8;
    out.nAvgBytesPerSec = out.nSamplesPerSec * out.nBlockAlign;
    out.cbSize = 0;
    if (((flags & ACM_FORMATSUGGESTF_WFORMATTAG) && dst->wFormatTag != out.wFormatTag)
        || ((flags & ACM_FORMATSUGGESTF_NCHANNELS) && dst->nChannels != out.nChannels)
        || ((flags & ACM_FORMATSUGGESTF_NSAMPLESPERSEC) && dst->nSamplesPerSec != out.nSamplesPerSec)
        || ((flags & ACM_FORMATSUGGESTF_WBITSPERSAMPLE) && dst->wBitsPerSample != out.wBitsPerSample))
        return ACMERR_NOTPOSSIBLE;
    memcpy(dst, &out, cbDst < sizeof out ? cbDst : sizeof out);
    return MMSYSERR_NOERROR;
}

int acmStreamOpen(void **phas, void *had, const WAVEFORMATEX *src, const WAVEFORMATEX *dst,
                  void *filter, uintptr_t callback, uintptr_t instance, uint32_t flags)
{
    Stream *s;
    int mp3;
    if (!src || !dst)
        return MMSYSERR_INVALPARAM;
    mp3 = mp3_to_pcm(src, dst);
    if (!mp3 && !same_pcm(src, dst))
        return ACMERR_NOTPOSSIBLE;
    if (flags & ACM_STREAMOPENF_QUERY)
        return MMSYSERR_NOERROR;
    if (!phas)
        return MMSYSERR_INVALPARAM;
    s = calloc(1, sizeof *s);
    if (!s)
        return MMSYSERR_NOMEM;
    s->rate = src->nSamplesPerSec;
    s->channels = src->nChannels;
    if (mp3) {
        mpg123_init();
        s->mh = mpg123_new(NULL, NULL);
        if (!s->mh) {
            free(s);
            return MMSYSERR_NOMEM;
        }
        /* Quiet, every frame decoded in full (as NAudio counts the length), output fixed to s16. */
        mpg123_param(s->mh, MPG123_ADD_FLAGS, MPG123_QUIET, 0);
        mpg123_param(s->mh, MPG123_REMOVE_FLAGS, MPG123_GAPLESS, 0);
        mpg123_format_none(s->mh);
        mpg123_format(s->mh, s->rate, s->channels == 1 ? MPG123_MONO : MPG123_STEREO, MPG123_ENC_SIGNED_16);
        if (open_feed(s) != MMSYSERR_NOERROR) {
            mpg123_delete(s->mh);
            free(s);
            return ACMERR_NOTPOSSIBLE;
        }
    }
    *phas = s;
    return MMSYSERR_NOERROR;
}

int acmStreamSize(void *has, uint32_t cbInput, uint32_t *pdwOutputBytes, uint32_t flags)
{
    Stream *s = has;
    uint64_t frame, perbyte, n;
    if (!s)
        return MMSYSERR_INVALHANDLE;
    if (!pdwOutputBytes)
        return MMSYSERR_INVALPARAM;
    if (!s->mh) {
        *pdwOutputBytes = cbInput;
        return MMSYSERR_NOERROR;
    }
    /* Most samples one MP3 byte can carry: MPEG-1 at 32 kbit/s, MPEG-2/2.5 at 8 kbit/s. */
    perbyte = s->rate >= 32000 ? 4000 : 1000;
    frame = 1152 * 2 * (uint64_t)s->channels;
    if (flags & ACM_STREAMSIZEF_DESTINATION)
        n = ((uint64_t)cbInput / frame + 1) * 1441; /* largest MP3 frame */
    else
        n = ((uint64_t)cbInput * s->rate / perbyte + 2 * 1152) * 2 * s->channels;
    *pdwOutputBytes = n > 0x7fffffff ? 0x7fffffff : (uint32_t)n;
    return MMSYSERR_NOERROR;
}

int acmStreamPrepareHeader(void *has, ACMSTREAMHEADER *h, uint32_t flags)
{
    if (!has)
        return MMSYSERR_INVALHANDLE;
    if (!h)
        return MMSYSERR_INVALPARAM;
    h->fdwStatus |= ACMSTREAMHEADER_STATUSF_PREPARED;
    return MMSYSERR_NOERROR;
}

int acmStreamUnprepareHeader(void *has, ACMSTREAMHEADER *h, uint32_t flags)
{
    if (!has)
        return MMSYSERR_INVALHANDLE;
    if (!h)
        return MMSYSERR_INVALPARAM;
    h->fdwStatus &= ~(ACMSTREAMHEADER_STATUSF_PREPARED | ACMSTREAMHEADER_STATUSF_DONE);
    return MMSYSERR_NOERROR;
}

int acmStreamReset(void *has, uint32_t flags)
{
    Stream *s = has;
    if (!s)
        return MMSYSERR_INVALHANDLE;
    if (!s->mh)
        return MMSYSERR_NOERROR;
    mpg123_close(s->mh);
    return open_feed(s);
}

static int append(Stream *s, const uint8_t *p, size_t n)
{
    if (s->pending_len + n > s->pending_cap) {
        size_t cap = (s->pending_len + n) * 2;
        uint8_t *q = realloc(s->pending, cap);
        if (!q)
            return -1;
        s->pending = q;
        s->pending_cap = cap;
    }
    memcpy(s->pending + s->pending_len, p, n);
    s->pending_len += n;
    return 0;
}

int acmStreamConvert(void *has, ACMSTREAMHEADER *h, uint32_t flags)
{
    Stream *s = has;
    uint8_t buf[16384];
    size_t done, n;
    int r;
    if (!s)
        return MMSYSERR_INVALHANDLE;
    if (!h)
        return MMSYSERR_INVALPARAM;
    if (!(h->fdwStatus & ACMSTREAMHEADER_STATUSF_PREPARED))
        return ACMERR_UNPREPARED;
    h->fdwStatus &= ~ACMSTREAMHEADER_STATUSF_DONE;
    if (!s->mh) {
        n = h->cbSrcLength < h->cbDstLength ? h->cbSrcLength : h->cbDstLength;
        memmove(h->pbDst, h->pbSrc, n);
        h->cbSrcLengthUsed = n;
        h->cbDstLengthUsed = n;
        h->fdwStatus |= ACMSTREAMHEADER_STATUSF_DONE;
        return MMSYSERR_NOERROR;
    }
    /* START begins a new run (NAudio sends it again after a seek): drop the old decoder state. */
    if ((flags & ACM_STREAMCONVERTF_START) && acmStreamReset(s, 0) != MMSYSERR_NOERROR)
        return ACMERR_NOTPOSSIBLE;
    /* mpg123 keeps what it is fed, so all of the source counts as used. */
    if (h->cbSrcLength && mpg123_feed(s->mh, h->pbSrc, h->cbSrcLength) != MPG123_OK)
        return ACMERR_NOTPOSSIBLE;
    h->cbSrcLengthUsed = h->cbSrcLength;
    do {
        r = mpg123_read(s->mh, buf, sizeof buf, &done);
        if (done && append(s, buf, done))
            return MMSYSERR_NOMEM;
    } while (r == MPG123_OK || r == MPG123_NEW_FORMAT);
    if (r != MPG123_NEED_MORE && r != MPG123_DONE)
        return ACMERR_NOTPOSSIBLE;
    n = s->pending_len < h->cbDstLength ? s->pending_len : h->cbDstLength;
    memcpy(h->pbDst, s->pending, n);
    memmove(s->pending, s->pending + n, s->pending_len - n);
    s->pending_len -= n;
    h->cbDstLengthUsed = n;
    h->fdwStatus |= ACMSTREAMHEADER_STATUSF_DONE;
    return MMSYSERR_NOERROR;
}

int acmStreamClose(void *has, uint32_t flags)
{
    Stream *s = has;
    if (!s)
        return MMSYSERR_INVALHANDLE;
    if (s->mh) {
        mpg123_close(s->mh);
        mpg123_delete(s->mh);
    }
    free(s->pending);
    free(s);
    return MMSYSERR_NOERROR;
}
