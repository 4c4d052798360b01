/* The page's frame: title and version from config.json, and the messages. */
app.controller('ctrlBasicOperations', ['$scope', 'messages', 'swvConfig', function ($scope, messages, swvConfig) {
    $scope.messages = messages.list;
    swvConfig.then(function (config) {
        if (config) {
            $scope.config = config;
            $scope.title = config.Title || config.ModelName;
            document.title = $scope.title;
        }
    });
}]);
