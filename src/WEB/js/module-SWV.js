/* The AngularJS module of the Simulink Web Visu page, and what its controllers share: the messages
   shown at the top of the page, the reading and writing of the files in param/ and config.json. */
var app = angular.module('SWV', ['ngSanitize']);

app.factory('messages', function () {
    var list = [];
    return {
        list: list,
        add: function (html) {
            if (list.indexOf(html) < 0) {
                list.push(html);
            }
        }
    };
});

app.factory('plcFile', ['$http', 'messages', function ($http, messages) {
    // A file that the PLC serves: AWP comment lines may stand before its JSON body, and a file the
    // converter had no data for holds the word dummy; such a file, or one not found, counts as none.
    function parse(url, text) {
        var body = text.replace(/<!--[\s\S]*?-->/g, '').trim();
        if (body === 'dummy') {
            return null;
        }
        try {
            return JSON.parse(body);
        } catch (e) {
            messages.add('Can\'t read <b>' + url + '</b>: ' + e.message);
            return null;
        }
    }
    return {
        read: function (url) {
            return $http.get(url, { transformResponse: [], headers: { 'Cache-Control': 'no-cache' } }).then(
                function (response) { return parse(url, response.data); },
                function (response) {
                    messages.add('Can\'t read <b>' + url + '</b> (' + response.status + ')');
                    return null;
                });
        },
        // Writes a PLC variable: the file at url declares it with AWP_In_Variable.
        write: function (url, variable, value) {
            return $http.post(url, encodeURIComponent(variable) + '=' + encodeURIComponent(value),
                { transformResponse: [], headers: { 'Content-Type': 'application/x-www-form-urlencoded' } }).catch(function (response) {
                    messages.add('Can\'t write <b>' + variable + '</b> (' + response.status + ')');
                });
        }
    };
}]);

app.factory('swvConfig', ['plcFile', function (plcFile) {
    return plcFile.read('param/config.json');
}]);
