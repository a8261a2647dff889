/*
 * Publishes the cheque, event and inventory model types on the shared engine, with one register
 * function for each group that forwards to IRegistration. Inject adds the groups in the order
 * event, cheque, inventory. Each group first adds constructable type references, including List<T>
 * types so scripts can build the collections the models and functions need. It then adds the
 * function, which returns IRegistration's bool.
 */
using System.Collections.Generic;
using VelsaRo.SDK.Mi.Context;
using Jint;
using Jint.Runtime.Interop;
using VelsaRo.SDK.Cheque;
using VelsaRo.SDK.Event;
using VelsaRo.SDK.Inventory;

namespace Mi.JsInteractor.ApiInjectors
{
    // ReSharper disable once InconsistentNaming
    public class RegistrationApiInjector
    {
        private readonly IRegistration _registration;
        private readonly Engine _engine;

        public RegistrationApiInjector(IRegistration registration, Engine engine)
        {
            _registration = registration;
            _engine = engine;
        }

        public void Inject()
        {
            InjectEventApi();
            InjectChequeApi();
            InjectInventoryApi();
        }

        private void InjectChequeApi()
        {
            // Scripts use the singular name ChequePositionModel, while the CLR type is
            // ChequePositionsModel.
            _engine.SetValue("ChequePositionModel", TypeReference.CreateTypeReference(_engine, typeof(ChequePositionsModel)));
            _engine.SetValue("ChequePositionModelList", TypeReference.CreateTypeReference(_engine, typeof(List<ChequePositionsModel>)));

            _engine.SetValue("ChequeAttributesModel", TypeReference.CreateTypeReference(_engine, typeof(ChequeAttributesModel)));
            _engine.SetValue("ChequeAttributesModelList", TypeReference.CreateTypeReference(_engine, typeof(List<ChequeAttributesModel>)));

            _engine.SetValue("ChequeModel", TypeReference.CreateTypeReference(_engine, typeof(ChequeModel)));
            // Each register function passes the model followed by the fixed arguments true and 0.
            _engine.SetValue("registerCheque", new System.Func<ChequeModel, bool>((cm) => _registration.Cheque(cm, true, 0)));
        }

        private void InjectEventApi()
        {
            _engine.SetValue("EventModel", TypeReference.CreateTypeReference(_engine, typeof(EventModel)));

            _engine.SetValue("EventParameterModel", TypeReference.CreateTypeReference(_engine, typeof(EventParameterModel)));
            _engine.SetValue("EventParameterModelList", TypeReference.CreateTypeReference(_engine, typeof(List<EventParameterModel>)));

            _engine.SetValue("registerEvent", new System.Func<EventModel, bool>((em) => _registration.Event(em, true, 0)));
        }
        private void InjectInventoryApi()
        {
            _engine.SetValue("InventoryItemModel", TypeReference.CreateTypeReference(_engine, typeof(InventoryItemModel)));
            _engine.SetValue("InventoryItemModelList", TypeReference.CreateTypeReference(_engine, typeof(List<InventoryItemModel>)));

            // Inventory items are registered as a whole list in one call, while cheques and events
            // go one model per call.
            _engine.SetValue("registerInventoryItems", new System.Func<List<InventoryItemModel>, bool>((iim) => _registration.InventoryItems(iim, true, 0)));
        }
    }
}
