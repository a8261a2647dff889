/*
 * KPI sink for tests: SetKpiValues forwards to SetKpiValueAction when one is set and otherwise
 * reports success with true.
 */
using System;
using System.Collections.Generic;
using VelsaRo.SDK.Kpi;

namespace VelsaRo.SDK.Mi.Context.Mok
{
    public class MokKpi : IKpi
    {
        public Func<List<KpiValueModel>, bool> SetKpiValueAction { get; set; }


        public bool SetKpiValues(List<KpiValueModel> kpiValueModels)
        {
            return (SetKpiValueAction != null) ? SetKpiValueAction(kpiValueModels) : true;
        }
    }
}
