/* The trace of a scope: param/<ref>.json names its inputs, found by name among the test-pointed
   signals; each read of the signals adds a point per input over Time until the trace is closed. */
app.controller('ctrlTraceHandler', ['$scope', 'plcFile', function ($scope, plcFile) {
    var series = [];
    var plot = null;

    $scope.openTrace = function (ref) {
        plcFile.read('param/' + ref + '.json').then(function (data) {
            if (data) {
                $scope.trace = data.TraceConfig;
                series = $scope.trace.Inputs.map(function (name) { return { label: name, data: [] }; });
                plot = null;
            }
        });
    };
    $scope.closeTrace = function () {
        $scope.trace = null;
        plot = null;
    };

    $scope.$on('signals', function (event, signalIds, signals) {
        if (!$scope.trace) {
            return;
        }
        var time = parseFloat(signals.Time) * 1000;
        var names = signalIds.map(function (signal) { return signal.Name; });
        series.forEach(function (line) {
            var i = names.indexOf(line.label);
            if (i >= 0) {
                line.data.push([time, parseFloat(signals.TestPointedSignals[i])]);
            }
        });
        if (!plot) {
            plot = $.plot('#trace-plot', series, {
                canvas: true,
                xaxis: { mode: 'time', timeformat: '%M:%S' },
                zoom: { interactive: true },
                pan: { interactive: true }
            });
        } else {
            plot.setData(series);
            plot.setupGrid();
            plot.draw();
        }
    });
}]);
