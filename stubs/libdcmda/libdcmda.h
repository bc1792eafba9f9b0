// Replacement of the native libdcmda over DCMTK: what libdcmda.cpp and dicomscu.cpp share.
#ifndef LIBDCMDA_H
#define LIBDCMDA_H

#include "dcmtk/config/osconfig.h"
#include "dcmtk/dcmdata/dctk.h"

#define DCMDA_API extern "C" __attribute__((visibility("default")))

// the condition of the last function that can fail, read by dcmGetStatus/dcmGetText
OFBool dcmdaSetStatus(const OFCondition& cond);

// libdcmd's E_TransferSyntax numbers <-> DCMTK's
E_TransferSyntax dcmdaToXfer(int xfer);
int dcmdaFromXfer(E_TransferSyntax xfer);

#endif
