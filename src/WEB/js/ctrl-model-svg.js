/* The diagram: the model's, or a subsystem's chosen in the tree of Model.json or by a click in the
   diagram; and the test-pointed signals, read every second into the diagram and passed on to the
   trace as the event 'signals'. */
app.controller('ctrlModelSvg', ['$scope', '$rootScope', '$interval', 'plcFile', 'swvConfig',
    function ($scope, $rootScope, $interval, plcFile, swvConfig) {
        var signalIds = null;
        $('#diagram').svg({});

        function show(name, url) {
            $scope.diagram = name;
            $('#diagram').svg('get').load(url);
        }
        $scope.openModel = function () {
            show($scope.config.ModelName, $scope.config.MainModelSvg);
        };
        $scope.openSubsystem = function (subsystem) {
            show(subsystem.Name, subsystem.FullBlockPath);
        };

        // config is set on the page's scope (ctrlBasicOperations) from the same promise.
        swvConfig.then(function (config) {
            if (config) {
                $scope.openModel();
            }
        });
        plcFile.read('param/Model.json').then(function (model) {
            $scope.model = model;
        });
        plcFile.read('param/Model_TestPointedSignals.json').then(function (ids) {
            signalIds = ids && ids.TestPointedSignals;
        });

        function readSignals() {
            if (!signalIds) {
                return;
            }
            plcFile.read('param/TestPointedSignals.json').then(function (signals) {
                if (!signals) {
                    return;
                }
                $scope.time = signals.Time;
                $scope.writeEnabled = signals.WriteEnabled;
                signals.TestPointedSignals.forEach(function (value, i) {
                    var element = document.getElementById(signalIds[i].id);
                    if (element) {
                        element.textContent = value;
                    }
                });
                $rootScope.$broadcast('signals', signalIds, signals);
            });
        }
        $interval(readSignals, 1000);
    }]);
