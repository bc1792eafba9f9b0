// Replacement of the native libdcmda over DCMTK: the C-ECHO, C-STORE, C-FIND and C-MOVE
// service users behind DicomSCU, on DCMTK's dcmnet, with the options of echoscu, storescu,
// findscu and movescu.
#include "libdcmda.h"

#include <stdio.h>
#include <string.h>
#include <vector>

#include "dcmtk/dcmnet/assoc.h"
#include "dcmtk/dcmnet/dimse.h"
#include "dcmtk/dcmnet/diutil.h"
#include "dcmtk/dcmnet/scu.h"

// the parameter structs as libdcmd marshals them
struct dcmCEchoParam
{
    int opt_acse_timeout;
    int opt_maxReceivePDULength;
    const char* opt_ourTitle;
    const char* opt_peerTitle;
    int opt_secureConnection;   // a bool without MarshalAs: 4 bytes
    const char* opt_peer;
    int opt_port;
    int opt_numXferSyntaxes;
    int opt_repeatCount;
    int opt_abortAssociation;   // a bool without MarshalAs: 4 bytes
};

struct dcmCFindParam
{
    int opt_acse_timeout;
    int opt_maxReceivePDULength;
    const char* opt_ourTitle;
    const char* opt_peerTitle;
    bool opt_secureConnection;
    const char* opt_peer;
    int opt_port;
    int opt_numXferSyntaxes;
    int opt_repeatCount;
    bool opt_abortAssociation;
    const char* opt_abstractSyntax;
    int opt_networkTransferSyntax;
    int opt_dimse_timeout;
    int opt_cancelAfterNResponses;
    QRResponse** opt_find_responses;
    DcmDataset* opt_find_key;
};

struct dcmCMoveParam
{
    const char* opt_ourTitle;
    const char* opt_peerTitle;
    const char* opt_peer;
    int opt_port;
    int opt_sleepAfter;
    int opt_sleepDuring;
    int opt_maxPDU;
    bool opt_useMetaheader;
    bool opt_acceptAllXfers;
    int opt_networkTransferSyntax;
    int opt_writeTransferSyntax;
    int opt_groupLength;
    int opt_sequenceType;
    int opt_paddingType;
    int opt_filepad;
    int opt_itempad;
    int opt_compressionLevel;
    bool opt_bitPreserving;
    bool opt_ignore;
    bool opt_abortDuringStore;
    bool opt_abortAfterStore;
    bool opt_correctUIDPadding;
    int opt_repeatCount;
    int opt_retrievePort;
    int opt_in_networkTransferSyntax;
    int opt_out_networkTransferSyntax;
    bool opt_abortAssociation;
    const char* opt_moveDestination;
    int opt_cancelAfterNResponses;
    int opt_queryModel;
    int opt_blockMode;
    int opt_dimse_timeout;
    int opt_acse_timeout;
    bool opt_ignorePendingDatasets;
    const char* opt_outputDirectory;
    DcmDataset* opt_query_key;
    DcmFileFormat* opt_fileformat;
};

struct dcmCStoreParam
{
    int opt_acse_timeout;
    int opt_maxReceivePDULength;
    const char* opt_peerTitle;
    const char* opt_ourTitle;
    const char* opt_peer;
    int opt_port;
    bool opt_secureConnection;
    const char* opt_profileName;
    bool opt_showPresentationContexts;
    bool opt_abortAssociation;
    bool opt_haltOnUnsuccessfulStore;
    int opt_networkTransferSyntax;
    bool opt_proposeOnlyRequiredPresentationContexts;
    bool opt_combineProposedTransferSyntaxes;
    int opt_inventSeriesCount;
    int opt_inventStudyCount;
    int opt_inventPatientCount;
    bool opt_inventSOPInstanceInformation;
    bool opt_correctUIDPadding;
    int opt_readMode;
    int opt_blockMode;
    int opt_dimse_timeout;
    int opt_repeatCount;
    int opt_identMode;
    const char* opt_user;
    const char* opt_password;
    bool opt_identResponse;
    const char* opt_identFile;
    int opt_inputfile_num;
    DcmDataset* opt_dataset;
};

static OFCondition failure(const char* text)
{
    return makeOFCondition(OFM_dcmnet, 1000, OF_error, text);
}

// the transfer syntaxes given (UIDs or names), else the one preferred and implicit little endian
static OFList<OFString> xferList(const char** given, int count, int preferred)
{
    OFList<OFString> list;
    for (int i = 0; given != NULL && i < count; i++)
    {
        DcmXfer xfer(given[i]);
        list.push_back(xfer.getXfer() != EXS_Unknown ? OFString(xfer.getXferID()) : OFString(given[i]));
    }
    if (list.empty())
    {
        E_TransferSyntax xfer = dcmdaToXfer(preferred);
        if (xfer != EXS_Unknown && xfer != EXS_LittleEndianImplicit) list.push_back(DcmXfer(xfer).getXferID());
        list.push_back(UID_LittleEndianImplicitTransferSyntax);
    }
    return list;
}

// one association with a peer, released (or aborted) and freed when it goes
struct Association
{
    T_ASC_Network* net;
    T_ASC_Parameters* params;
    T_ASC_Association* assoc;
    OFBool abort;
    int contexts;

    Association() : net(NULL), params(NULL), assoc(NULL), abort(OFFalse), contexts(0) {}

    ~Association()
    {
        if (assoc != NULL)
        {
            if (abort) ASC_abortAssociation(assoc);
            else ASC_releaseAssociation(assoc);
            ASC_destroyAssociation(&assoc);
        }
        if (params != NULL) ASC_destroyAssociationParameters(&params);
        if (net != NULL) ASC_dropNetwork(&net);
    }

    OFCondition init(const char* ourTitle, const char* peerTitle, const char* peer, int port,
        int acseTimeout, int maxPDU, int acceptorPort = 0)
    {
        char address[512];
        snprintf(address, sizeof(address), "%s:%d", peer, port);
        OFCondition cond = ASC_initializeNetwork(acceptorPort > 0 ? NET_ACCEPTORREQUESTOR : NET_REQUESTOR,
            acceptorPort, acseTimeout, &net);
        if (cond.good()) cond = ASC_createAssociationParameters(&params, maxPDU);
        if (cond.good()) cond = ASC_setAPTitles(params, ourTitle, peerTitle, NULL);
        if (cond.good()) cond = ASC_setPresentationAddresses(params, "localhost", address);
        return cond;
    }

    OFCondition add(const char* abstractSyntax, const OFList<OFString>& xfers)
    {
        std::vector<const char*> list;
        for (OFListConstIterator(OFString) it = xfers.begin(); it != xfers.end(); ++it) list.push_back(it->c_str());
        return ASC_addPresentationContext(params, OFstatic_cast(T_ASC_PresentationContextID, 2 * contexts++ + 1),
            abstractSyntax, &list[0], OFstatic_cast(int, list.size()));
    }

    OFCondition request()
    {
        OFCondition cond = ASC_requestAssociation(net, params, &assoc);
        if (assoc != NULL) params = NULL;   // the association owns them now
        if (cond.bad() && assoc != NULL)
        {
            ASC_dropAssociation(assoc);
            ASC_destroyAssociation(&assoc);
        }
        else if (cond.good() && ASC_countAcceptedPresentationContexts(assoc->params) == 0)
            cond = failure("No Acceptable Presentation Contexts");
        return cond;
    }
};

// the fields every C-STORE, C-FIND and C-MOVE request sets alike
template <class Request>
static void initRequest(Request& req, T_ASC_Association* assoc, const char* sopClass)
{
    memset(&req, 0, sizeof(req));
    req.MessageID = assoc->nextMsgID++;
    OFStandard::strlcpy(req.AffectedSOPClassUID, sopClass, sizeof(req.AffectedSOPClassUID));
    req.DataSetType = DIMSE_DATASET_PRESENT;
    req.Priority = DIMSE_PRIORITY_MEDIUM;
}

static const OFCondition s_noTLS = makeOFCondition(OFM_dcmnet, 1001, OF_error, "Secure connections (TLS) are not supported by this build");

// ---- C-ECHO ----

DCMDA_API bool dcmCEchoSCU(dcmCEchoParam* p, const char** xferSyntaxes)
{
    if (p->opt_secureConnection) return dcmdaSetStatus(s_noTLS);
    Association a;
    a.abort = p->opt_abortAssociation != 0;
    OFCondition cond = a.init(p->opt_ourTitle, p->opt_peerTitle, p->opt_peer, p->opt_port, p->opt_acse_timeout, p->opt_maxReceivePDULength);
    if (cond.good()) cond = a.add(UID_VerificationSOPClass, xferList(xferSyntaxes, p->opt_numXferSyntaxes, -1));
    if (cond.good()) cond = a.request();
    for (int i = 0; cond.good() && i < p->opt_repeatCount; i++)
    {
        DIC_US status = 0;
        DcmDataset* detail = NULL;
        cond = DIMSE_echoUser(a.assoc, a.assoc->nextMsgID++, DIMSE_BLOCKING, 0, &status, &detail);
        delete detail;
        if (cond.good() && status != STATUS_Success) cond = failure(DU_cechoStatusString(status));
    }
    return dcmdaSetStatus(cond);
}

// ---- C-STORE ----

// new study, series and instance UIDs as storescu's --invent-instance makes them
struct Inventor
{
    const dcmCStoreParam* p;
    int images, series, studies;
    OFString patientID, studyUID, seriesUID;

    Inventor(const dcmCStoreParam* param) : p(param), images(0), series(0), studies(0) {}

    void apply(DcmDataset* dataset)
    {
        char uid[100];
        if (seriesUID.empty() || images >= p->opt_inventSeriesCount)
        {
            if (!seriesUID.empty()) series++;
            images = 0;
            seriesUID = dcmGenerateUniqueIdentifier(uid, SITE_SERIES_UID_ROOT);
        }
        if (studyUID.empty() || series >= p->opt_inventStudyCount)
        {
            if (!studyUID.empty()) studies++;
            series = 0;
            studyUID = dcmGenerateUniqueIdentifier(uid, SITE_STUDY_UID_ROOT);
        }
        if (patientID.empty() || studies >= p->opt_inventPatientCount)
        {
            studies = 0;
            patientID = dcmGenerateUniqueIdentifier(uid, SITE_INSTANCE_UID_ROOT);
            patientID = "PID" + patientID.substr(patientID.size() > 16 ? patientID.size() - 16 : 0);
        }
        images++;
        char number[20];
        dataset->putAndInsertString(DCM_PatientID, patientID.c_str());
        dataset->putAndInsertString(DCM_StudyInstanceUID, studyUID.c_str());
        dataset->putAndInsertString(DCM_SeriesInstanceUID, seriesUID.c_str());
        snprintf(number, sizeof(number), "%d", series + 1);
        dataset->putAndInsertString(DCM_SeriesNumber, number);
        snprintf(number, sizeof(number), "%d", images);
        dataset->putAndInsertString(DCM_InstanceNumber, number);
        dataset->putAndInsertString(DCM_SOPInstanceUID, dcmGenerateUniqueIdentifier(uid, SITE_INSTANCE_UID_ROOT));
    }
};

static OFCondition setIdentity(T_ASC_Parameters* params, const dcmCStoreParam* p)
{
    OFBool response = p->opt_identResponse;
    switch (p->opt_identMode)
    {
    case 1: return ASC_setIdentRQUserOnly(params, p->opt_user, response);
    case 2: return ASC_setIdentRQUserPassword(params, p->opt_user, p->opt_password, response);
    case 3:
    case 4:
    {
        FILE* f = fopen(p->opt_identFile, "rb");
        if (f == NULL) return failure("Cannot read the user identity file");
        char buffer[65535];
        size_t len = fread(buffer, 1, sizeof(buffer), f);
        fclose(f);
        return p->opt_identMode == 3
            ? ASC_setIdentRQKerberos(params, buffer, OFstatic_cast(Uint16, len), response)
            : ASC_setIdentRQSaml(params, buffer, OFstatic_cast(Uint16, len), response);
    }
    default: return EC_Normal;
    }
}

DCMDA_API bool dcmCStoreSCU(dcmCStoreParam* p, const char** storeFiles)
{
    if (p->opt_secureConnection) return dcmdaSetStatus(s_noTLS);

    // the objects to send: each file, or opt_dataset
    std::vector<DcmFileFormat*> objects;
    OFCondition cond = EC_Normal;
    for (int i = 0; cond.good() && storeFiles != NULL && i < p->opt_inputfile_num; i++)
    {
        objects.push_back(new DcmFileFormat());
        cond = objects.back()->loadFile(storeFiles[i], EXS_Unknown, EGL_noChange, DCM_MaxReadLength,
            OFstatic_cast(E_FileReadMode, p->opt_readMode));
    }
    if (objects.empty())
    {
        if (p->opt_dataset != NULL) objects.push_back(new DcmFileFormat(p->opt_dataset));
        else cond = failure("No files or dataset to store");
    }

    Association a;
    a.abort = p->opt_abortAssociation;
    if (cond.good()) cond = a.init(p->opt_ourTitle, p->opt_peerTitle, p->opt_peer, p->opt_port, p->opt_acse_timeout, p->opt_maxReceivePDULength);
    std::vector<OFString> sopClasses, xfers;
    for (size_t i = 0; cond.good() && i < objects.size(); i++)
    {
        DcmDataset* dataset = objects[i]->getDataset();
        OFString sopClass;
        dataset->findAndGetOFString(DCM_SOPClassUID, sopClass);
        E_TransferSyntax xfer = dataset->getOriginalXfer();
        OFString xferUID = DcmXfer(xfer == EXS_Unknown ? EXS_LittleEndianExplicit : xfer).getXferID();
        sopClasses.push_back(sopClass);
        xfers.push_back(xferUID);
        OFBool known = OFFalse;
        for (size_t j = 0; j < i; j++) known |= (sopClasses[j] == sopClass && xfers[j] == xferUID);
        if (!known) cond = a.add(sopClass.c_str(), OFList<OFString>(1, xferUID));
    }
    if (cond.good()) cond = setIdentity(a.params, p);
    if (cond.good()) cond = a.request();
    if (cond.good() && p->opt_identMode != 0 && p->opt_identResponse && a.assoc->params->DULparams.ackUserIdentNeg == NULL)
        cond = failure("User Identity Negotiation failed: Response expected but none received");

    Inventor inventor(p);
    OFCondition unsuccessful = EC_Normal;
    for (int r = 0; cond.good() && r < p->opt_repeatCount && (unsuccessful.good() || !p->opt_haltOnUnsuccessfulStore); r++)
    {
        for (size_t i = 0; cond.good() && i < objects.size() && (unsuccessful.good() || !p->opt_haltOnUnsuccessfulStore); i++)
        {
            DcmDataset* dataset = objects[i]->getDataset();
            if (p->opt_inventSOPInstanceInformation) inventor.apply(dataset);
            T_DIMSE_C_StoreRQ req;
            T_DIMSE_C_StoreRSP rsp;
            DcmDataset* detail = NULL;
            OFString instance;
            memset(&rsp, 0, sizeof(rsp));
            dataset->findAndGetOFString(DCM_SOPInstanceUID, instance);
            initRequest(req, a.assoc, sopClasses[i].c_str());
            OFStandard::strlcpy(req.AffectedSOPInstanceUID, instance.c_str(), sizeof(req.AffectedSOPInstanceUID));
            T_ASC_PresentationContextID presID = ASC_findAcceptedPresentationContextID(a.assoc, sopClasses[i].c_str(), xfers[i].c_str());
            if (presID == 0)
            {
                unsuccessful = failure(("No presentation context for: " + sopClasses[i]).c_str());
                continue;
            }
            cond = DIMSE_storeUser(a.assoc, presID, &req, NULL, dataset, NULL, NULL,
                OFstatic_cast(T_DIMSE_BlockingMode, p->opt_blockMode), p->opt_dimse_timeout, &rsp, &detail);
            delete detail;
            if (cond.good() && rsp.DimseStatus != STATUS_Success && !DICOM_WARNING_STATUS(rsp.DimseStatus))
                unsuccessful = failure(DU_cstoreStatusString(rsp.DimseStatus));
        }
    }
    for (size_t i = 0; i < objects.size(); i++) delete objects[i];
    return dcmdaSetStatus(cond.good() ? unsuccessful : cond);
}

// ---- C-FIND ----

// the matches of the last FindSCU, NULL-terminated, kept until the next one
static std::vector<QRResponse*> s_found;

// where a C-FIND or C-MOVE sends its C-CANCEL after opt_cancelAfterNResponses responses
struct CancelContext
{
    T_ASC_Association* assoc;
    T_ASC_PresentationContextID presID;
    int cancelAfter;
};

static void findCallback(void* data, T_DIMSE_C_FindRQ* req, int count, T_DIMSE_C_FindRSP* rsp, DcmDataset* identifiers)
{
    CancelContext* c = OFstatic_cast(CancelContext*, data);
    if (identifiers != NULL)
    {
        QRResponse* response = new QRResponse();
        response->m_messageIDRespondedTo = rsp->MessageIDBeingRespondedTo;
        response->m_status = rsp->DimseStatus;
        response->m_dataset = new DcmDataset(*identifiers);
        s_found.insert(s_found.end() - 1, response);
    }
    if (count == c->cancelAfter) DIMSE_sendCancelRequest(c->assoc, c->presID, req->MessageID);
}

DCMDA_API bool dcmCFindSCU(dcmCFindParam* p, const char** xferSyntaxes)
{
    for (size_t i = 0; i < s_found.size(); i++) delete s_found[i];
    s_found.assign(1, NULL);
    p->opt_find_responses = &s_found[0];
    if (p->opt_secureConnection) return dcmdaSetStatus(s_noTLS);

    const char* abstractSyntax = p->opt_abstractSyntax ? p->opt_abstractSyntax : UID_FINDModalityWorklistInformationModel;
    DcmDataset empty;
    DcmDataset* keys = p->opt_find_key ? p->opt_find_key : &empty;
    Association a;
    a.abort = p->opt_abortAssociation;
    OFCondition cond = a.init(p->opt_ourTitle, p->opt_peerTitle, p->opt_peer, p->opt_port, p->opt_acse_timeout, p->opt_maxReceivePDULength);
    if (cond.good()) cond = a.add(abstractSyntax, xferList(xferSyntaxes, p->opt_numXferSyntaxes, p->opt_networkTransferSyntax));
    if (cond.good()) cond = a.request();
    for (int r = 0; cond.good() && r < p->opt_repeatCount; r++)
    {
        T_DIMSE_C_FindRQ req;
        T_DIMSE_C_FindRSP rsp;
        DcmDataset* detail = NULL;
        int count = 0;
        memset(&rsp, 0, sizeof(rsp));
        CancelContext context = { a.assoc, ASC_findAcceptedPresentationContextID(a.assoc, abstractSyntax), p->opt_cancelAfterNResponses };
        initRequest(req, a.assoc, abstractSyntax);
        cond = DIMSE_findUser(a.assoc, context.presID, &req, keys, count, findCallback, &context,
            DIMSE_BLOCKING, p->opt_dimse_timeout, &rsp, &detail);
        delete detail;
        if (cond.good() && rsp.DimseStatus != STATUS_Success && !DICOM_WARNING_STATUS(rsp.DimseStatus)
            && rsp.DimseStatus != STATUS_FIND_Cancel_MatchingTerminatedDueToCancelRequest)
            cond = failure(DU_cfindStatusString(rsp.DimseStatus));
    }
    p->opt_find_responses = &s_found[0];
    return dcmdaSetStatus(cond);
}

// ---- C-MOVE, with the C-STORE sub-operations received on opt_retrievePort ----

static void moveCallback(void* data, T_DIMSE_C_MoveRQ* req, int count, T_DIMSE_C_MoveRSP* /* rsp */)
{
    CancelContext* c = OFstatic_cast(CancelContext*, data);
    if (count == c->cancelAfter) DIMSE_sendCancelRequest(c->assoc, c->presID, req->MessageID);
}

struct ReceiveContext
{
    const dcmCMoveParam* p;
    DcmFileFormat* file;
    OFString fileName;
};

// writes each received object, named by its SOP Instance UID, with movescu's write options
static void receiveCallback(void* data, T_DIMSE_StoreProgress* progress, T_DIMSE_C_StoreRQ* /* req */,
    char* /* fileName */, DcmDataset** dataset, T_DIMSE_C_StoreRSP* rsp, DcmDataset** /* detail */)
{
    ReceiveContext* c = OFstatic_cast(ReceiveContext*, data);
    const dcmCMoveParam* p = c->p;
    if (progress->state != DIMSE_StoreEnd || p->opt_ignore || dataset == NULL || *dataset == NULL) return;
    E_TransferSyntax xfer = dcmdaToXfer(p->opt_writeTransferSyntax);
    if (xfer == EXS_Unknown) xfer = (*dataset)->getOriginalXfer();
    OFCondition cond = c->file->saveFile(c->fileName, xfer, OFstatic_cast(E_EncodingType, p->opt_sequenceType),
        OFstatic_cast(E_GrpLenEncoding, p->opt_groupLength), OFstatic_cast(E_PaddingEncoding, p->opt_paddingType),
        p->opt_filepad, p->opt_itempad, p->opt_useMetaheader ? EWM_fileformat : EWM_dataset);
    if (cond.bad()) rsp->DimseStatus = STATUS_STORE_Refused_OutOfResources;
}

static void subOperationCallback(void* data, T_ASC_Network* net, T_ASC_Association** sub)
{
    const dcmCMoveParam* p = OFstatic_cast(const dcmCMoveParam*, data);
    OFCondition cond;
    if (*sub == NULL)
    {
        // the peer opens the association for its C-STORE sub-operations
        std::vector<const char*> xfers;
        E_TransferSyntax preferred = dcmdaToXfer(p->opt_in_networkTransferSyntax);
        if (preferred != EXS_Unknown) xfers.push_back(DcmXfer(preferred).getXferID());
        xfers.push_back(UID_LittleEndianExplicitTransferSyntax);
        xfers.push_back(UID_BigEndianExplicitTransferSyntax);
        xfers.push_back(UID_LittleEndianImplicitTransferSyntax);
        if (p->opt_acceptAllXfers)
        {
            xfers.push_back(UID_JPEGProcess1TransferSyntax);
            xfers.push_back(UID_JPEGProcess2_4TransferSyntax);
            xfers.push_back(UID_JPEGProcess14SV1TransferSyntax);
            xfers.push_back(UID_JPEGLSLosslessTransferSyntax);
            xfers.push_back(UID_RLELosslessTransferSyntax);
            xfers.push_back(UID_DeflatedExplicitVRLittleEndianTransferSyntax);
        }
        cond = ASC_receiveAssociation(net, sub, p->opt_maxPDU);
        if (cond.good())
            cond = ASC_acceptContextsWithPreferredTransferSyntaxes((*sub)->params, dcmAllStorageSOPClassUIDs,
                numberOfDcmAllStorageSOPClassUIDs, &xfers[0], OFstatic_cast(int, xfers.size()));
        if (cond.good()) cond = ASC_acknowledgeAssociation(*sub);
    }
    else
    {
        T_ASC_PresentationContextID presID;
        T_DIMSE_Message msg;
        cond = DIMSE_receiveCommand(*sub, DIMSE_BLOCKING, 0, &presID, &msg, NULL);
        if (cond.good() && msg.CommandField == DIMSE_C_STORE_RQ)
        {
            DcmFileFormat file;
            DcmDataset* dataset = file.getDataset();
            ReceiveContext context = { p, &file, OFString(p->opt_outputDirectory) + "/" + msg.msg.CStoreRQ.AffectedSOPInstanceUID };
            cond = DIMSE_storeProvider(*sub, presID, &msg.msg.CStoreRQ, NULL, p->opt_useMetaheader, &dataset,
                receiveCallback, &context, OFstatic_cast(T_DIMSE_BlockingMode, p->opt_blockMode), p->opt_dimse_timeout);
        }
        else if (cond.good() && msg.CommandField == DIMSE_C_ECHO_RQ)
            cond = DIMSE_sendEchoResponse(*sub, presID, &msg.msg.CEchoRQ, STATUS_Success, NULL);
        else if (cond == DUL_PEERREQUESTEDRELEASE)
        {
            ASC_acknowledgeRelease(*sub);
            ASC_dropSCPAssociation(*sub);
            ASC_destroyAssociation(sub);
            return;
        }
        else if (cond.good())
            cond = DIMSE_BADCOMMANDTYPE;
    }
    if (cond.bad() && *sub != NULL)
    {
        if (cond != DUL_PEERABORTEDASSOCIATION) ASC_abortAssociation(*sub);
        ASC_dropAssociation(*sub);
        ASC_destroyAssociation(sub);
    }
}

DCMDA_API bool dcmCMoveSCU(dcmCMoveParam* p)
{
    static const char* models[] = { UID_MOVEPatientRootQueryRetrieveInformationModel,
        UID_MOVEStudyRootQueryRetrieveInformationModel, UID_RETIRED_MOVEPatientStudyOnlyQueryRetrieveInformationModel };
    const char* model = models[p->opt_queryModel >= 0 && p->opt_queryModel < 3 ? p->opt_queryModel : 0];
    DcmDataset* identifier = p->opt_query_key ? p->opt_query_key : (p->opt_fileformat ? p->opt_fileformat->getDataset() : NULL);
    if (identifier == NULL) return dcmdaSetStatus(failure("No query identifier"));

    Association a;
    a.abort = p->opt_abortAssociation;
    OFCondition cond = a.init(p->opt_ourTitle, p->opt_peerTitle, p->opt_peer, p->opt_port, p->opt_acse_timeout, p->opt_maxPDU, p->opt_retrievePort);
    if (cond.good()) cond = a.add(model, xferList(NULL, 0, p->opt_out_networkTransferSyntax));
    if (cond.good()) cond = a.request();
    for (int r = 0; cond.good() && r < p->opt_repeatCount; r++)
    {
        T_DIMSE_C_MoveRQ req;
        T_DIMSE_C_MoveRSP rsp;
        DcmDataset* detail = NULL;
        DcmDataset* responseIdentifiers = NULL;
        memset(&rsp, 0, sizeof(rsp));
        CancelContext context = { a.assoc, ASC_findAcceptedPresentationContextID(a.assoc, model), p->opt_cancelAfterNResponses };
        initRequest(req, a.assoc, model);
        OFStandard::strlcpy(req.MoveDestination, p->opt_moveDestination ? p->opt_moveDestination : p->opt_ourTitle, sizeof(req.MoveDestination));
        cond = DIMSE_moveUser(a.assoc, context.presID, &req, identifier, moveCallback, &context,
            OFstatic_cast(T_DIMSE_BlockingMode, p->opt_blockMode), p->opt_dimse_timeout,
            p->opt_retrievePort > 0 ? a.net : NULL, subOperationCallback, p, &rsp, &detail, &responseIdentifiers,
            p->opt_ignorePendingDatasets);
        delete detail;
        delete responseIdentifiers;
        if (cond.good() && rsp.DimseStatus != STATUS_Success && !DICOM_WARNING_STATUS(rsp.DimseStatus)
            && rsp.DimseStatus != STATUS_MOVE_Cancel_SubOperationsTerminatedDueToCancelIndication)
            cond = failure(DU_cmoveStatusString(rsp.DimseStatus));
    }
    return dcmdaSetStatus(cond);
}
