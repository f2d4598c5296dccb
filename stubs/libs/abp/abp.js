// Stands in for the part of ABP's theme script that the module's scripts call; the host's layout
// sets abp.auth.grantedPolicies and abp.localization.values first.
var abp = window.abp || {};
abp.auth.isGranted = function (name) { return !!abp.auth.grantedPolicies[name]; };
abp.localization.getResource = function (resource) {
    return function (key) { return (abp.localization.values[resource] || {})[key] || key; };
};
abp.ui = { extensions: { entityActions: { lists: {}, get: function (name) {
    return this.lists[name] = this.lists[name] || {
        contributors: [],
        addContributor: function (contributor) { this.contributors.push(contributor); },
        actions: function () {
            var list = [];
            list.addTail = function (action) { list.push(action); };
            this.contributors.forEach(function (contributor) { contributor(list); });
            return list;
        }
    };
} } } };
