// Adds "Patient vault" to the row actions of the UserManagement patient page, for users with MiniEmr.Vault.
(function () {
    var l = abp.localization.getResource('MiniEmr');
    abp.ui.extensions.entityActions.get('userManagement.patient').addContributor(function (actionList) {
        actionList.addTail({
            text: l('Menu:PatientVault'),
            visible: function () { return abp.auth.isGranted('MiniEmr.Vault'); },
            action: function () { location.href = '/MiniEmr/Patients'; }
        });
    });
})();
