// Lab-answers dialog: renders the questions of labAnswersData, and on Save posts the answers.
(function () {
    var data = window.labAnswersData, $modal = $('#labAnswersEditModal');
    // By type: text, single choice, multiple choice, boolean, rating.
    var templates = ['Text', 'Choice', 'Choice', 'Boolean', 'Rating'];
    function fromTemplate(name) {
        return $(document.getElementById('labAnswer' + name + 'Template').content.firstElementChild.cloneNode(true));
    }

    $('#labAnswersEmpty').toggleClass('d-none', data.questions.length > 0);
    data.questions.forEach(function (question, index) {
        var value = data.answers[question.name] ?? question.prefilledValue ?? '';
        var $question = fromTemplate(templates[question.type]).data('question', question);
        $question.find('.lab-answer-title-text').text(question.title);
        $question.find('.lab-answer-title').toggleClass('required', question.isRequired);
        $question.find('.lab-answer-chronic').toggleClass('d-none', !question.isChronic);
        var $rating = $question.find('.lab-answer-rating').append('<option value=""></option>');
        question.choices.forEach(function (choice, choiceIndex) {
            if (question.type === 4) return $rating.append($('<option>').val(choice.value).text(choice.label));
            var $option = fromTemplate(question.type === 2 ? 'CheckboxOption' : 'RadioOption'), id = 'labAnswer' + index + '_' + choiceIndex;
            $option.find('input').attr({ id: id, name: 'labAnswer' + index, value: choice.value }).prop('checked', value.split(',').includes(choice.value));
            $option.find('label').attr('for', id).text(choice.label);
            $question.find('.lab-answer-choices').append($option);
        });
        $question.find('.lab-answer-input, .lab-answer-rating').val(value);
        $('#labAnswersList').append($question);
    });

    $('#labAnswersSave').on('click', function () {
        var answers = {}, valid = true;
        $('#labAnswersList .lab-answer-question').each(function () {
            var question = $(this).data('question'), $inputs = $(this).find('input, select');
            var value = [0, 4].includes(question.type) ? $inputs.val().trim() : $inputs.filter(':checked').map(function () { return this.value; }).get().join(',');
            $inputs.toggleClass('is-invalid', question.isRequired && !value);
            valid = valid && !(question.isRequired && !value);
            if (value) answers[question.name] = value;
        });
        if (!valid) return;
        $.ajax({
            url: '/MiniEmr/LabAnswers/EditModal?' + $.param({ orderServiceId: data.orderServiceId, patientId: data.patientId }),
            type: 'POST', contentType: 'application/json', data: JSON.stringify(answers),
            headers: { RequestVerificationToken: $modal.find('input[name="__RequestVerificationToken"]').val() }
        }).done(function () { bootstrap.Modal.getInstance($modal[0]).hide(); });
    });
    bootstrap.Modal.getOrCreateInstance($modal[0]).show();
})();
