/*
 * Callbacks for actions on one case, from its unit id to its follow-up. Every method receives the
 * Case and the sender, so one listener can serve every row of a case list.
 */
namespace Rendator
{
    public interface ICaseListener
    {
        void OnUnitIdClicked(Case entity, object sender);

        void OnComplaintClicked(Case entity, object sender);

        void OnEstimateClicked(Case entity, object sender);

        void OnInvoiceClicked(Case entity, object sender);

        void OnServiceRequestCancelClicked(Case entity, object sender);

        void OnServiceProviderClicked(Case entity, object sender);

        void OnDiagnosticClicked(Case entity, object sender);

        void OnNotesClicked(Case entity, object sender);

        void OnFollowupClicked(Case entity, object sender);
    }
}
