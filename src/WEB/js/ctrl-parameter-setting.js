/* The parameters: those of the block clicked in the diagram (its entries in <M>_Parameter.json and
   the workspace parameters whose References hold it), and the workspace and model workspace
   parameters on their own. A file is read only when its flag in config.json is true. */
app.controller('ctrlParameterSetting', ['$scope', '$q', 'plcFile', 'swvConfig', function ($scope, $q, plcFile, swvConfig) {
    var files = {};
    $scope.blockParameters = [];
    $scope.workspaceParameters = [];
    $scope.modelWorkspaceParameters = [];

    function read(url) {
        if (!url) {
            return $q.resolve([]);
        }
        return plcFile.read(url).then(function (data) {
            var parameters = (data && data.Parameters) || [];
            parameters.forEach(function (parameter) { parameter.file = url; });
            return parameters;
        });
    }
    function select() {
        var id = $scope.blockId;
        $scope.selected = $scope.blockParameters.filter(function (parameter) {
            return parameter.BlockID === id;
        }).concat($scope.workspaceParameters.filter(function (parameter) {
            return (parameter.References || []).indexOf(id) >= 0;
        }));
    }
    function reload() {
        return $q.all([read(files.block), read(files.workspace), read(files.modelWorkspace)]).then(function (lists) {
            $scope.blockParameters = lists[0];
            $scope.workspaceParameters = lists[1];
            $scope.modelWorkspaceParameters = lists[2];
            select();
        });
    }

    swvConfig.then(function (config) {
        if (config) {
            var base = 'param/' + config.ModelName;
            files.block = config.Parameter && base + '_Parameter.json';
            files.workspace = config.WorkspaceParameter && base + '_WorkspaceParameter.json';
            files.modelWorkspace = config.ModelWorkspaceParameter && base + '_ModelWorkspaceParameter.json';
            reload();
        }
    });

    $scope.openBlock = function (blockId) {
        $scope.blockId = blockId;
        select();
    };
    $scope.closeBlock = function () {
        $scope.blockId = null;
    };
    $scope.write = function (parameter) {
        plcFile.write(parameter.file, parameter.plcPath, parameter.newValue).then(reload);
    };
}]);
