/*
 * Publishes the KPI value model, a constructable List<KpiValueModel> and a setKpiValues function
 * on the shared engine. Scripts build the list from those types, and setKpiValues passes it to
 * IKpi and returns its bool result.
 */
using System.Collections.Generic;
using VelsaRo.SDK.Kpi;
using VelsaRo.SDK.Mi.Context;
using Jint;
using Jint.Runtime.Interop;

namespace Mi.JsInteractor.ApiInjectors
{
    public class KpiApiInjector
    {
        private readonly IKpi _kpi;
        private readonly Engine _engine;

        public KpiApiInjector(IKpi kpi, Engine engine)
        {
            _kpi = kpi;
            _engine = engine;
        }

        public void Inject()
        {
            _engine.SetValue("KpiValueModel", TypeReference.CreateTypeReference(_engine, typeof(KpiValueModel)));
            _engine.SetValue("KpiValueModelList", TypeReference.CreateTypeReference(_engine, typeof(List<KpiValueModel>)));
            _engine.SetValue("setKpiValues", new System.Func<List<KpiValueModel>, bool>((values) => _kpi.SetKpiValues(values)));
        }
    }
}
