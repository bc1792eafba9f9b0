// Replacement of the native libdcmda over DCMTK: the data, image and utility functions
// that libdcmd calls, each a thin call into Debian's DCMTK, which does the work.
#include "libdcmda.h"

#include <stdlib.h>
#include <string.h>

#include "dcmtk/dcmdata/dcpixel.h"
#include "dcmtk/dcmdata/dcpixseq.h"
#include "dcmtk/dcmdata/dcpxitem.h"
#include "dcmtk/dcmdata/dcofsetl.h"
#include "dcmtk/dcmdata/dcswap.h"
#include "dcmtk/dcmdata/dcrledrg.h"
#include "dcmtk/dcmdata/dcrleerg.h"
#include "dcmtk/dcmimgle/dcmimage.h"
#include "dcmtk/dcmimage/diregist.h"
#include "dcmtk/dcmjpeg/djdecode.h"
#include "dcmtk/dcmjpeg/djencode.h"
#include "dcmtk/dcmjpeg/djrploss.h"
#include "dcmtk/dcmjpls/djdecode.h"
#include "dcmtk/dcmjpls/djencode.h"
#include "dcmtk/dcmnet/scu.h"
#include "dcmtk/oflog/oflog.h"
#include "dcmtk/oflog/fileap.h"
#include "dcmtk/oflog/layout.h"

// ---- status and enum translation ----

static OFCondition g_status;

OFBool dcmdaSetStatus(const OFCondition& cond)
{
    g_status = cond;
    return cond.good();
}

// libdcmd's DcmEVR in its own order, by DCMTK's names
static const DcmEVR s_evr[] = {
    EVR_AE, EVR_AS, EVR_AT, EVR_CS, EVR_DA, EVR_DS, EVR_DT, EVR_FL, EVR_FD, EVR_IS, EVR_LO, EVR_LT,
    EVR_OB, EVR_OF, EVR_OW, EVR_PN, EVR_SH, EVR_SL, EVR_SQ, EVR_SS, EVR_ST, EVR_TM, EVR_UI, EVR_UL,
    EVR_US, EVR_UT, EVR_ox, EVR_xs, EVR_lt, EVR_na, EVR_up, EVR_item, EVR_metainfo, EVR_dataset,
    EVR_fileFormat, EVR_dicomDir, EVR_dirRecord, EVR_pixelSQ, EVR_pixelItem, EVR_UNKNOWN, EVR_UN,
    EVR_PixelData, EVR_OverlayData, EVR_UNKNOWN2B };
static const int s_evrCount = sizeof(s_evr) / sizeof(s_evr[0]);
static const int s_evrUnknown = 39;

static DcmEVR toEVR(unsigned int evr)
{
    return evr < OFstatic_cast(unsigned int, s_evrCount) ? s_evr[evr] : EVR_UNKNOWN;
}

static int fromEVR(DcmEVR evr)
{
    for (int i = 0; i < s_evrCount; i++)
        if (s_evr[i] == evr) return i;
    return s_evrUnknown;
}

// libdcmd's E_TransferSyntax in its own order (EXS_Unknown = -1 aside), by DCMTK's names
static const E_TransferSyntax s_xfer[] = {
    EXS_LittleEndianImplicit, EXS_BigEndianImplicit, EXS_LittleEndianExplicit, EXS_BigEndianExplicit,
    EXS_JPEGProcess1, EXS_JPEGProcess2_4, EXS_JPEGProcess3_5, EXS_JPEGProcess6_8, EXS_JPEGProcess7_9,
    EXS_JPEGProcess10_12, EXS_JPEGProcess11_13, EXS_JPEGProcess14, EXS_JPEGProcess15,
    EXS_JPEGProcess16_18, EXS_JPEGProcess17_19, EXS_JPEGProcess20_22, EXS_JPEGProcess21_23,
    EXS_JPEGProcess24_26, EXS_JPEGProcess25_27, EXS_JPEGProcess28, EXS_JPEGProcess29,
    EXS_JPEGProcess14SV1, EXS_RLELossless, EXS_JPEGLSLossless, EXS_JPEGLSLossy,
    EXS_DeflatedLittleEndianExplicit, EXS_JPEG2000LosslessOnly, EXS_JPEG2000,
    EXS_MPEG2MainProfileAtMainLevel, EXS_MPEG2MainProfileAtHighLevel,
    EXS_JPEG2000MulticomponentLosslessOnly, EXS_JPEG2000Multicomponent, EXS_JPIPReferenced,
    EXS_JPIPReferencedDeflate };
static const int s_xferCount = sizeof(s_xfer) / sizeof(s_xfer[0]);

E_TransferSyntax dcmdaToXfer(int xfer)
{
    return (xfer >= 0 && xfer < s_xferCount) ? s_xfer[xfer] : EXS_Unknown;
}

int dcmdaFromXfer(E_TransferSyntax xfer)
{
    for (int i = 0; i < s_xferCount; i++)
        if (s_xfer[i] == xfer) return i;
    return -1;
}

// copies a string into a caller's buffer (StringBuilder)
static OFBool copyOut(char* buffer, const char* value)
{
    if (value == NULL) value = "";
    size_t len = strlen(value);
    memcpy(buffer, value, len);
    buffer[len] = '\0';
    return OFTrue;
}

#define OBJ(p) OFreinterpret_cast(DcmObject*, p)
#define ELEM(p) OFreinterpret_cast(DcmElement*, p)
#define ITEM(p) OFreinterpret_cast(DcmItem*, p)

// ---- Dicom ----

DCMDA_API int dcmGetStatus() { return g_status.status(); }
DCMDA_API const char* dcmGetText() { return g_status.text(); }

DCMDA_API void dcmSetLogLevel(int level)
{
    dcmtk::log4cplus::Logger::getRoot().setLogLevel(level);
}

DCMDA_API void dcmSetLogFile(const char* filename, const char* pattern)
{
    dcmtk::log4cplus::SharedAppenderPtr file(new dcmtk::log4cplus::FileAppender(filename));
    file->setLayout(OFunique_ptr<dcmtk::log4cplus::Layout>(new dcmtk::log4cplus::PatternLayout(pattern)));
    dcmtk::log4cplus::Logger root = dcmtk::log4cplus::Logger::getRoot();
    root.removeAllAppenders();
    root.addAppender(file);
}

DCMDA_API void dcmCodecRegister()
{
    DJDecoderRegistration::registerCodecs();
    DJEncoderRegistration::registerCodecs();
    DJLSDecoderRegistration::registerCodecs();
    DJLSEncoderRegistration::registerCodecs();
    DcmRLEDecoderRegistration::registerCodecs();
    DcmRLEEncoderRegistration::registerCodecs();
}

DCMDA_API void dcmCodecUnregister()
{
    DJDecoderRegistration::cleanup();
    DJEncoderRegistration::cleanup();
    DJLSDecoderRegistration::cleanup();
    DJLSEncoderRegistration::cleanup();
    DcmRLEDecoderRegistration::cleanup();
    DcmRLEEncoderRegistration::cleanup();
}

DCMDA_API void dcmSwapBytes(void* value, unsigned int byteLength, unsigned int valWidth)
{
    swapBytes(value, byteLength, valWidth);
}

// a caller's default value does not outlive the call: hand back a copy kept here
static const char* keepDefault(const char* result, const char* defaultValue)
{
    static OFString kept;
    if (result != defaultValue) return result;
    kept = defaultValue ? defaultValue : "";
    return kept.c_str();
}

DCMDA_API const char* dcm_FindNameOfUID(const char* uid, const char* defaultValue)
{
    return keepDefault(dcmFindNameOfUID(uid, defaultValue), defaultValue);
}

DCMDA_API const char* dcm_FindUIDFromName(const char* name) { return dcmFindUIDFromName(name); }
DCMDA_API bool dcm_IsaStorageSOPClassUID(const char* uid) { return dcmIsaStorageSOPClassUID(uid); }

DCMDA_API const char* dcm_SOPClassUIDToModality(const char* uid, const char* defaultValue)
{
    return keepDefault(dcmSOPClassUIDToModality(uid, defaultValue), defaultValue);
}

// ---- DcmVR, DcmTagKey, DcmTag ----

DCMDA_API DcmVR* dcmVR() { return new DcmVR(); }
DCMDA_API DcmVR* dcmVRWithEvr(unsigned int evr) { return new DcmVR(toEVR(evr)); }
DCMDA_API DcmVR* dcmVRWithName(const char* name) { return new DcmVR(name); }
DCMDA_API void dcmVR_Destructor(DcmVR* vr) { delete vr; }
DCMDA_API const char* dcmVR_getVRName(DcmVR* vr) { return vr->getVRName(); }
DCMDA_API const char* dcmVR_getValidVRName(DcmVR* vr) { return vr->getValidVRName(); }

DCMDA_API DcmTagKey* dcmTagKey() { return new DcmTagKey(); }
DCMDA_API DcmTagKey* dcmTagKeyWithGroupElement(Uint16 g, Uint16 e) { return new DcmTagKey(g, e); }
DCMDA_API void dcmTagKey_Destructor(DcmTagKey* key) { delete key; }
DCMDA_API Uint16 dcmTagKey_getGroup(DcmTagKey* key) { return key->getGroup(); }
DCMDA_API Uint16 dcmTagKey_getElement(DcmTagKey* key) { return key->getElement(); }

DCMDA_API DcmTag* dcmTag() { return new DcmTag(); }
DCMDA_API DcmTag* dcmTagWithTagKey(DcmTagKey* key) { return new DcmTag(*key); }
DCMDA_API DcmTag* dcmTagWithGroupElement(Uint16 g, Uint16 e) { return new DcmTag(g, e); }
DCMDA_API DcmTag* dcmTagWithTagKeyVR(DcmTagKey* key, DcmVR* vr) { return new DcmTag(*key, *vr); }
DCMDA_API DcmTag* dcmTagWithGroupElementVR(Uint16 g, Uint16 e, DcmVR* vr) { return new DcmTag(g, e, *vr); }
DCMDA_API void dcmTag_Destructor(DcmTag* tag) { delete tag; }
DCMDA_API int dcmTag_getEVR(DcmTag* tag) { return fromEVR(tag->getEVR()); }
DCMDA_API const char* dcmTag_getVRName(DcmTag* tag) { return tag->getVRName(); }
DCMDA_API const char* dcmTag_getTagName(DcmTag* tag) { return tag->getTagName(); }

DCMDA_API DcmVR* dcmTag_getVR(DcmTag* tag)
{
    // DcmTag hands its VR out by value: it is kept here until the next call
    static DcmVR vr;
    vr = tag->getVR();
    return &vr;
}

// ---- DcmObject, DcmElement ----

DCMDA_API int dcmObject_getVR(void* obj) { return fromEVR(OBJ(obj)->getVR()); }
DCMDA_API Uint16 dcmObject_getGTag(void* obj) { return OBJ(obj)->getGTag(); }
DCMDA_API Uint16 dcmObject_getETag(void* obj) { return OBJ(obj)->getETag(); }
DCMDA_API Uint32 dcmObject_getVM(void* obj) { return OFstatic_cast(Uint32, OBJ(obj)->getVM()); }
DCMDA_API Uint32 dcmObject_getLengthField(void* obj) { return OBJ(obj)->getLengthField(); }

DCMDA_API Uint32 dcmElement_getLength(void* elm, int xfer, int enctype)
{
    return ELEM(elm)->getLength(dcmdaToXfer(xfer), OFstatic_cast(E_EncodingType, enctype));
}

DCMDA_API bool dcmElement_isLeaf(void* elm) { return ELEM(elm)->isLeaf(); }

DCMDA_API bool dcmElement_getPartialValue(void* elm, void* target, Uint32 offset, Uint32 numBytes, DcmFileCache* cache, int byteOrder)
{
    return dcmdaSetStatus(ELEM(elm)->getPartialValue(target, offset, numBytes, cache, OFstatic_cast(E_ByteOrder, byteOrder)));
}

#define ELEMENT_GET(name, type) \
    DCMDA_API bool dcmElement_get##name(void* elm, type* val, Uint32 pos) \
    { return dcmdaSetStatus(ELEM(elm)->get##name(*val, pos)); }
ELEMENT_GET(Uint8, Uint8)
ELEMENT_GET(Sint16, Sint16)
ELEMENT_GET(Uint16, Uint16)
ELEMENT_GET(Sint32, Sint32)
ELEMENT_GET(Uint32, Uint32)
ELEMENT_GET(Float32, Float32)
ELEMENT_GET(Float64, Float64)

DCMDA_API bool dcmElement_getTagVal(void* elm, Uint16* g, Uint16* e, Uint32 pos)
{
    DcmTagKey key;
    if (!dcmdaSetStatus(ELEM(elm)->getTagVal(key, pos))) return false;
    *g = key.getGroup();
    *e = key.getElement();
    return true;
}

DCMDA_API bool dcmElement_getOFString(void* elm, char* str, Uint32 pos, int normalize)
{
    OFString value;
    return dcmdaSetStatus(ELEM(elm)->getOFString(value, pos, normalize != 0)) && copyOut(str, value.c_str());
}

DCMDA_API bool dcmElement_getOFStringArray(void* elm, char* str, int normalize)
{
    OFString value;
    return dcmdaSetStatus(ELEM(elm)->getOFStringArray(value, normalize != 0)) && copyOut(str, value.c_str());
}

DCMDA_API bool dcmElement_getString(void* elm, char* str)
{
    char* value = NULL;
    return dcmdaSetStatus(ELEM(elm)->getString(value)) && copyOut(str, value);
}

DCMDA_API bool dcmElement_getFloat32Array(void* elm, Float32** val)
{
    return dcmdaSetStatus(ELEM(elm)->getFloat32Array(*val));
}

// ---- DcmItem, DcmDataset, DcmMetaInfo, DcmFileFormat ----

DCMDA_API DcmItem* dcmItem() { return new DcmItem(); }
DCMDA_API void dcmItem_Destructor(void* item) { delete ITEM(item); }
DCMDA_API Uint32 dcmItem_card(void* item) { return ITEM(item)->card(); }
DCMDA_API DcmElement* dcmItem_getElement(void* item, Uint32 num) { return ITEM(item)->getElement(num); }

DCMDA_API bool dcmItem_tagExists(void* item, Uint16 g, Uint16 e, int searchIntoSub)
{
    return ITEM(item)->tagExists(DcmTagKey(g, e), searchIntoSub != 0);
}

DCMDA_API bool dcmItem_tagExistsWithValue(void* item, Uint16 g, Uint16 e, int searchIntoSub)
{
    return ITEM(item)->tagExistsWithValue(DcmTagKey(g, e), searchIntoSub != 0);
}

DCMDA_API bool dcmItem_findAndGetElement(void* item, Uint16 g, Uint16 e, DcmElement** value, int searchIntoSub, int createCopy)
{
    return dcmdaSetStatus(ITEM(item)->findAndGetElement(DcmTagKey(g, e), *value, searchIntoSub != 0, createCopy != 0));
}

// the value stays DCMTK's own storage, read by the caller at once
DCMDA_API bool dcmItem_findAndGetString(void* item, Uint16 g, Uint16 e, const char** value, int searchIntoSub)
{
    const char* str = NULL;
    OFBool ok = dcmdaSetStatus(ITEM(item)->findAndGetString(DcmTagKey(g, e), str, searchIntoSub != 0));
    *value = str != NULL ? str : "";
    return ok;
}

#define ITEM_FIND(name, type) \
    DCMDA_API bool dcmItem_findAndGet##name(void* item, Uint16 g, Uint16 e, type* value, Uint32 pos, int searchIntoSub) \
    { return dcmdaSetStatus(ITEM(item)->findAndGet##name(DcmTagKey(g, e), *value, pos, searchIntoSub != 0)); } \
    DCMDA_API bool dcmItem_findAndGet##name##Array(void* item, Uint16 g, Uint16 e, const type** value, Uint32* count, int searchIntoSub) \
    { \
        unsigned long n = 0; \
        OFBool ok = dcmdaSetStatus(ITEM(item)->findAndGet##name##Array(DcmTagKey(g, e), *value, &n, searchIntoSub != 0)); \
        *count = OFstatic_cast(Uint32, n); \
        return ok; \
    }
ITEM_FIND(Uint8, Uint8)
ITEM_FIND(Uint16, Uint16)
ITEM_FIND(Sint16, Sint16)
ITEM_FIND(Uint32, Uint32)
ITEM_FIND(Sint32, Sint32)
ITEM_FIND(Float32, Float32)
ITEM_FIND(Float64, Float64)

DCMDA_API bool dcmItem_putAndInsertString(void* item, Uint16 g, Uint16 e, const char* value, int replaceOld)
{
    return dcmdaSetStatus(ITEM(item)->putAndInsertString(DcmTagKey(g, e), value, replaceOld != 0));
}

#define ITEM_PUT(name, type) \
    DCMDA_API bool dcmItem_putAndInsert##name(void* item, Uint16 g, Uint16 e, type value, Uint32 pos, int replaceOld) \
    { return dcmdaSetStatus(ITEM(item)->putAndInsert##name(DcmTagKey(g, e), value, pos, replaceOld != 0)); }
#define ITEM_PUT_ARRAY(name, type) \
    DCMDA_API bool dcmItem_putAndInsert##name##Array(void* item, Uint16 g, Uint16 e, const type* value, Uint32 count, int replaceOld) \
    { return dcmdaSetStatus(ITEM(item)->putAndInsert##name##Array(DcmTagKey(g, e), value, count, replaceOld != 0)); }
ITEM_PUT(Uint16, Uint16)
ITEM_PUT(Sint16, Sint16)
ITEM_PUT(Uint32, Uint32)
ITEM_PUT(Sint32, Sint32)
ITEM_PUT(Float32, Float32)
ITEM_PUT(Float64, Float64)
ITEM_PUT_ARRAY(Uint8, Uint8)
ITEM_PUT_ARRAY(Uint16, Uint16)
ITEM_PUT_ARRAY(Sint16, Sint16)

DCMDA_API bool dcmItem_insert(void* item, DcmElement* elem, int replaceOld, int checkInsertOrder)
{
    return dcmdaSetStatus(ITEM(item)->insert(elem, replaceOld != 0, checkInsertOrder != 0));
}

DCMDA_API DcmDataset* dcmDataset() { return new DcmDataset(); }
DCMDA_API void dcmDataset_Destructor(DcmDataset* dataset) { delete dataset; }
DCMDA_API int dcmDataset_getOriginalXfer(DcmDataset* dataset) { return dcmdaFromXfer(dataset->getOriginalXfer()); }

DCMDA_API bool dcmDataset_loadFile(DcmDataset* dataset, const char* fileName, int readXfer, int groupLength, Uint32 maxReadLength)
{
    return dcmdaSetStatus(dataset->loadFile(fileName, dcmdaToXfer(readXfer), OFstatic_cast(E_GrpLenEncoding, groupLength), maxReadLength));
}

DCMDA_API bool dcmDataset_saveFile(DcmDataset* dataset, const char* fileName, int writeXfer, int encodingType,
    int groupLength, int padEncoding, Uint32 padLength, Uint32 subPadLength)
{
    return dcmdaSetStatus(dataset->saveFile(fileName, dcmdaToXfer(writeXfer), OFstatic_cast(E_EncodingType, encodingType),
        OFstatic_cast(E_GrpLenEncoding, groupLength), OFstatic_cast(E_PaddingEncoding, padEncoding), padLength, subPadLength));
}

DCMDA_API bool dcmDataset_chooseRepresentation(DcmDataset* dataset, int repType, DcmRepresentationParameter* repParam)
{
    return dcmdaSetStatus(dataset->chooseRepresentation(dcmdaToXfer(repType), repParam));
}

DCMDA_API DcmMetaInfo* dcmMetaInfo() { return new DcmMetaInfo(); }
DCMDA_API void dcmMetaInfo_Destructor(DcmMetaInfo* metainfo) { delete metainfo; }
DCMDA_API int dcmMetaInfo_getOriginalXfer(DcmMetaInfo* metainfo) { return dcmdaFromXfer(metainfo->getOriginalXfer()); }

DCMDA_API DcmFileFormat* dcmFileFormat() { return new DcmFileFormat(); }
DCMDA_API void dcmFileFormat_Destructor(DcmFileFormat* file) { delete file; }
DCMDA_API DcmMetaInfo* dcmFileFormat_getMetaInfo(DcmFileFormat* file) { return file->getMetaInfo(); }
DCMDA_API DcmDataset* dcmFileFormat_getDataset(DcmFileFormat* file) { return file->getDataset(); }

DCMDA_API bool dcmFileFormat_loadFile(DcmFileFormat* file, const char* fileName, int readXfer, int groupLength,
    Uint32 maxReadLength, int readMode)
{
    return dcmdaSetStatus(file->loadFile(fileName, dcmdaToXfer(readXfer), OFstatic_cast(E_GrpLenEncoding, groupLength),
        maxReadLength, OFstatic_cast(E_FileReadMode, readMode)));
}

DCMDA_API bool dcmFileFormat_saveFile(DcmFileFormat* file, const char* fileName, int writeXfer, int encodingType,
    int groupLength, int padEncoding, Uint32 padLength, Uint32 subPadLength, int writeMode)
{
    return dcmdaSetStatus(file->saveFile(fileName, dcmdaToXfer(writeXfer), OFstatic_cast(E_EncodingType, encodingType),
        OFstatic_cast(E_GrpLenEncoding, groupLength), OFstatic_cast(E_PaddingEncoding, padEncoding), padLength, subPadLength,
        OFstatic_cast(E_FileWriteMode, writeMode)));
}

// ---- sequences and pixel data ----

DCMDA_API Uint32 dcmSequenceOfItems_card(DcmSequenceOfItems* sq) { return sq->card(); }
DCMDA_API DcmItem* dcmSequenceOfItems_getItem(DcmSequenceOfItems* sq, Uint32 num) { return sq->getItem(num); }

DCMDA_API bool dcmPixelData_getEncapsulatedRepresentation(DcmElement* elem, int repType, DcmRepresentationParameter* repParam,
    DcmPixelSequence** pixSeq)
{
    DcmPixelData* pix = OFdynamic_cast(DcmPixelData*, elem);
    if (pix == NULL) return dcmdaSetStatus(EC_IllegalCall);
    return dcmdaSetStatus(pix->getEncapsulatedRepresentation(dcmdaToXfer(repType), repParam, *pixSeq));
}

DCMDA_API bool dcmPixelSequence_getItem(DcmPixelSequence* seq, DcmPixelItem** item, Uint32 num)
{
    return dcmdaSetStatus(seq->getItem(*item, num));
}

DCMDA_API DcmOtherByteOtherWord* dcmOtherByteOtherWord(DcmTag* tag, Uint32 /* len */)
{
    return new DcmOtherByteOtherWord(*tag);
}

DCMDA_API void dcmOtherByteOtherWord_Destructor(DcmOtherByteOtherWord* ob) { delete ob; }

DCMDA_API bool dcmOtherByteOtherWord_getUint8Array(DcmOtherByteOtherWord* ob, Uint8** value)
{
    return dcmdaSetStatus(ob->getUint8Array(*value));
}

DCMDA_API bool dcmOtherByteOtherWord_getUint16Array(DcmOtherByteOtherWord* ob, Uint16** value)
{
    return dcmdaSetStatus(ob->getUint16Array(*value));
}

DCMDA_API bool dcmOtherByteOtherWord_putUint8Array(DcmOtherByteOtherWord* ob, const Uint8* value, Uint32 numBytes)
{
    return dcmdaSetStatus(ob->putUint8Array(value, numBytes));
}

DCMDA_API DcmPixelItem* dcmPixelItem(DcmTag* tag, Uint32 len) { return new DcmPixelItem(*tag, len); }
DCMDA_API void dcmPixelItem_Destructor(DcmPixelItem* item) { delete item; }

DCMDA_API DcmOffsetList* dcmOffsetList() { return new DcmOffsetList(); }
DCMDA_API void dcmOffsetList_Destructor(DcmOffsetList* offset) { delete offset; }

DCMDA_API DJ_RPLossy* dcmDJ_RPLossy(int quality) { return new DJ_RPLossy(quality); }
DCMDA_API void dcmDJ_RPLossy_Destructor(DJ_RPLossy* lossy) { delete lossy; }

DCMDA_API QRResponse* dcmFINDResponse() { return new QRResponse(); }
DCMDA_API void dcmFINDResponse_Destructor(QRResponse* response) { delete response; }
DCMDA_API DcmDataset* dcmFINDResponse_getDcmDataset(QRResponse* response) { return response->m_dataset; }

// ---- DicomImage ----

DCMDA_API DicomImage* dcmDicomImage(DcmObject* obj, int xfer, Uint32 flags, Uint32 fstart, Uint32 fcount)
{
    // partial access decodes frame by frame and leaves the caller's pixel data as it is
    return new DicomImage(obj, dcmdaToXfer(xfer), OFstatic_cast(unsigned long, flags | CIF_UsePartialAccessToPixelData), OFstatic_cast(unsigned long, fstart),
        OFstatic_cast(unsigned long, fcount));
}

DCMDA_API void dcmDicomImage_Destructor(DicomImage* image) { delete image; }
DCMDA_API int dcmDicomImage_getStatus(DicomImage* image) { return image->getStatus(); }
DCMDA_API const char* dcmDicomImage_getString(int status) { return DicomImage::getString(OFstatic_cast(EI_Status, status)); }
DCMDA_API int dcmDicomImage_getPhotometricInterpretation(DicomImage* image) { return image->getPhotometricInterpretation(); }
DCMDA_API Uint32 dcmDicomImage_getWidth(DicomImage* image) { return image->getWidth(); }
DCMDA_API Uint32 dcmDicomImage_getHeight(DicomImage* image) { return image->getHeight(); }
DCMDA_API Uint32 dcmDicomImage_getFrameCount(DicomImage* image) { return image->getFrameCount(); }
DCMDA_API int dcmDicomImage_setWindow(DicomImage* image, double center, double width) { return image->setWindow(center, width); }

DCMDA_API int dcmDicomImage_getOutputData(DicomImage* image, void* buffer, Uint32 size, int bits, Uint32 frame, int planar)
{
    return image->getOutputData(buffer, size, bits, frame, planar);
}
