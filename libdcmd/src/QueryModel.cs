/*
 * Query models, numbered from zero: patient root, study root, patient/study only.
 */
namespace libdcmd;

public enum QueryModel
{
    QMPatientRoot,
    QMStudyRoot,
    QMPatientStudyOnly,
}
